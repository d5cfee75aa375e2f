/*
 * Poison ability that queues an EnvenomAttack against a mobile. When that attack starts, it
 * rechecks the target, resolves the hit and applies an eight-second Poison from the source.
 * Validation rejects non-mobiles, writing a log message only when a player is the source. The
 * damage shown for the ability comes from Poison.GetDamage on the owner, so the minimum and
 * maximum are equal.
 */
using System;

using Galsavel;
using Microsoft.Xna.Framework;

using MidBoss.Combat;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;
using MidBoss.PC;
using MidBoss.GUI;
using MidBoss.Attributes;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix="Poison")]
    public class Envenom : Ability
    {
        public const string PreSoundAsset = "sound_envenom";

        public Envenom(IMobile owner)
            : base(owner, "Envenom", "abilityicon_envenom",
            false, false, true, 1, 0, 5, false, false, true, true, true, false)
        { }

        /// <summary>
        /// Non-player starting rats never use this ability; every other owner follows the base
        /// rule.
        /// </summary>
        public override bool ShouldNpcUse(IMobile target)
        {
            if (Owner is Rat)
            {
                Rat rat = (Rat)Owner;

                if (rat.StartingRat && !rat.IsPlayer)
                {
                    return false;
                }
            }

            return base.ShouldNpcUse(target);
        }

        /// <summary>
        /// Adds one requirement to the base check: the target must be a mobile. The rejection
        /// message is logged only for player sources.
        /// </summary>
        public override bool IsValidTarget(IAttackable target, IMobile source)
        {
            if (!base.IsValidTarget(target, source))
            {
                return false;
            }

            IMobile mobileTarget = target as IMobile;

            if (mobileTarget == null)
            {
                if (source != null && source.IsPlayer)
                {
                    GameLog.Write("Cannot poison that.");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Queues the attack instead of resolving it here, and attaches Started to its OnStart
        /// event, which later performs the hit and the poisoning.
        /// </summary>
        public override bool Target(IAttackable target, IMobile source)
        {
            if (!IsValidTarget(target, source))
            {
                return false;
            }

            IMobile targ = (IMobile)target;

            if (targ == null)
            {
                return false;
            }

            EnvenomAttack ma = new EnvenomAttack(source, target);

            ma.OnStart += Started;

            ActiveActions.AddToQueue(ma);

            return true;
        }

        /// <summary>
        /// The target may have changed between queueing and start, so validity is checked again
        /// here and the action is cancelled if it fails. An action that is not a MeleeAttack is
        /// also cancelled.
        /// </summary>
        private void Started(GameAction action)
        {
            MeleeAttack attack = action as MeleeAttack;

            if (attack == null)
            {
                action.Cancel();
                return;
            }

            IMobile source = action.Source;
            IAttackable target = attack.Target;
            IMobile targetMobile = target as IMobile;

            if (!IsValidTarget(target, source))
            {
                action.Cancel();
                return;
            }

            if (attack.Resolve())
            {
                // If Buffs.Add returns false, no poison was applied, and neither the log line nor
                // the status particle appears.
                if (targetMobile.Buffs.Add(new Poison(TimeSpan.FromSeconds(8.0), source)))
                {
                    GameLog.Write(Engine.Colors.GetLogColor(false, source, targetMobile), source.FormatName() + " poisoned " + targetMobile.FormatName(true, source) + ".");

                    Engine.DamageParticles.AddStatus("Poisoned", targetMobile);
                }
            }
            else
            {
                GameLog.Write(Engine.Colors.GetLogColor(true, source, targetMobile), source.FormatName() + " failed to envenom " + targetMobile.FormatName(true, source) + ".");
            }
        }

        protected override string GetDesc()
        {
            return "Poison a foe. " + Poison.EffectDesc + " Requires a succesful melee hit at -25% accuracy.";
        }

        public override int GetMinDamage()
        {
            return Poison.GetDamage(Owner);
        }

        public override int GetMaxDamage()
        {
            return Poison.GetDamage(Owner);
        }

        public override string GetDamageType()
        {
            return BaseAttack.DamageTypeToString(DamageType.Poison, true);
        }

        public override string CardText
        {
            get
            {
                return "Poisoning everything in sight";
            }
        }
    }
}
