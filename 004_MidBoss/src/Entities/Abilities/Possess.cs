/*
 * Marks a creature for later possession by adding a Vessel status effect to it. Target runs a
 * chain of refusals, each with its own log message: non-mobiles, creatures that disallow
 * possession, minions, summons and god champions. Only after all of these does it try to add the
 * buff.
 */
using System.Linq;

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
    [WildMagic(false)]
    [Ability]
    public class Possess : Ability
    {
        public const int Cost = 5;

        protected override string UseSoundAsset
        {
            get
            {
                return "sound_possess";
            }
        }

        public Possess(IMobile owner)
            : base(owner, "Possess", "abilityicon_possess",
            true, false, true, 3, 0, Cost, false, true, true, false, true)
        { }

        public override bool Target(IAttackable target, IMobile source)
        {
            IMobile mob = target as IMobile;

            if (mob == null)
            {
                GameLog.Write("Cannot possess that.");
                return false;
            }

            if (!mob.CanPossess)
            {
                // Uses the creature's own message when it has one; otherwise it falls back to a
                // generic one.
                GameLog.Write(mob.CannotPossessMessage ?? "Cannot possess that");
                return false;
            }

            if (mob.IsMinion)
            {
                GameLog.Write("Minions cannot be possessed.");
                return false;
            }

            if (mob.IsSummon)
            {
                GameLog.Write("Summoned creatures cannot be possessed.");
                return false;
            }

            if (mob.IsGodChampion)
            {
                GameLog.Write("A divine power prevents you from possessing that.");
                return false;
            }

            StatusEffects.Vessel effect = new StatusEffects.Vessel();

            // The result of Add decides the outcome. On success, an animation with the use sound
            // plays, the log confirms the effect, and the tutorial flag CastPossession is set.
            bool success = mob.Buffs.Add(effect);

            if (success)
            {
                new MagicBuffAnimation(source, this.UseSound).Start();

                GameLog.Write(Engine.Colors.BeneficialLog, "Inflicted vessel condition on " + mob.FormatName(true) + ".");

                Tutorial.CastPossession = true;
            }
            else
            {
                // On failure, a Contains check separates an already present vessel from any other
                // rejection.
                if (mob.Buffs.Contains(effect))
                {
                    GameLog.Write("Cannot inflict vessel condition twice.");
                }
                else
                {
                    GameLog.Write("Failed.");
                }
            }

            // The return value mirrors whether the vessel was applied.
            return success;
        }

        protected override string GetDesc()
        {
            return "Prepares a target creature for possession when killed.";
        }
    }
}
