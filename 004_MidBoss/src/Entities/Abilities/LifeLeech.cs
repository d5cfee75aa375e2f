/*
 * Magical attack ability. Target validates a mobile, queues a LifeLeechAttack with a
 * LifeLeechAnimation, and defers the hit to the action's start, where the target is checked again
 * before Resolve runs. The listed damage is MagicAttack's range for the owner, reported as
 * magical.
 */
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
    [Ability(ItemPrefix="Vampiric")]
    public class LifeLeech : Ability
    {
        public LifeLeech(IMobile owner)
            : base(owner, "Life Leech", "abilityicon_life_leech",
            false, false, true, 2, 0, 4, false, false, true, true, true, false)
        { }

        /// <summary>
        /// Beyond the base rules, only mobiles can be leeched; the rejection message is logged only
        /// when the source is a player.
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
                    GameLog.Write("Cannot life leech that.");
                }

                return false;
            }

            return true;
        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!IsValidTarget(target, source))
            {
                return false;
            }

            IMobile mobileTarget = target as IMobile;

            if (mobileTarget == null)
            {
                return false;
            }

            LifeLeechAttack la = new LifeLeechAttack(source, mobileTarget);

            // The lambda captures the target and source given here, so Started checks those
            // instead of reading them back from the action.
            la.OnStart += (action) =>
            {
                Started(action, mobileTarget, source);
            };

            la.Animation = new LifeLeechAnimation(source, target);

            ActiveActions.AddToQueue(la);

            return true;
        }

        /// <summary>
        /// Cancels the action if it is not a LifeLeechAttack or if the target has become invalid
        /// since queueing. Otherwise Resolve carries out the attack, and nothing is logged here.
        /// </summary>
        private void Started(GameAction action, IMobile target, IMobile source)
        {
            LifeLeechAttack la = action as LifeLeechAttack;

            if (la == null)
            {
                action.Cancel();
                return;
            }

            if (!IsValidTarget(target, source))
            {
                action.Cancel();
                return;
            }

            la.Resolve();
        }

        protected override string GetDesc()
        {
            return "A magical attack which converts 30% of damage dealt into a heal for yourself.";
        }

        /// <summary>
        /// Minimum and maximum both come from MagicAttack with the same true, false arguments, so
        /// this range tracks the owner's magic damage.
        /// </summary>
        public override int GetMinDamage()
        {
            return MagicAttack.GetMinDamage(Owner, true, false);
        }

        public override int GetMaxDamage()
        {
            return MagicAttack.GetMaxDamage(Owner, true, false);
        }

        public override string GetDamageType()
        {
            return BaseAttack.DamageTypeToString(DamageType.Magical, true);
        }

        public override string CardText
        {
            get
            {
                return "Sucking peoples' blood";
            }
        }
    }
}
