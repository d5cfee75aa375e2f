/*
 * Melee attack ability: Target queues a HeartStrikeAttack. When it starts, Started checks that the
 * action is a MeleeAttack and that the target is still valid before resolving it. The damage range
 * shown for the ability is the owner's melee range, with the maximum raised by ten percent.
 */
using Galsavel.Framework;

using MidBoss.Combat;
using MidBoss.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Piercing")]
    public class HeartStrike : Ability
    {
        public HeartStrike(IMobile owner)
            : base(owner, "Heart Strike", "abilityicon_heart_strike", false, false, true, 1, 13, 0, false, false, true, true, true, true, 0, false, true)
        {
        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!this.IsValidTarget(target, source)) return false;

            HeartStrikeAttack action = new HeartStrikeAttack(source, target);
            action.OnStart += (GameAction a) => this.Started(a, target, source);
            ActiveActions.AddToQueue(action);

            return true;
        }

        private void Started(GameAction action, IAttackable target, IMobile source)
        {
            // If the queued action is not a MeleeAttack, the cast gives null and the action is
            // cancelled instead of resolved.
            MeleeAttack attack = action as MeleeAttack;
            if (attack is null)
            {
                action.Cancel();
                return;
            }

            if (!this.IsValidTarget(target, source))
            {
                action.Cancel();
                return;
            }

            // Damage is applied only here, at start time, after both checks pass.
            attack.Resolve();
        }

        protected override string GetDesc()
        {
            return "An accurate strike at the heart of the enemy that deals piercing damage. +10 Accuracy.";
        }

        /// <summary>
        /// The minimum is the plain melee minimum; only the maximum is boosted.
        /// </summary>
        public override int GetMinDamage() => MeleeAttack.GetMinDamage(this.Owner, true);

        /// <summary>
        /// The maximum is scaled by 1.1 and rounded: a base maximum of 20 shows as 22, and 30 shows
        /// as 33.
        /// </summary>
        public override int GetMaxDamage() => ((double)MeleeAttack.GetMaxDamage(this.Owner, true) * 1.1).Round();

        public override string GetDamageType() => BaseAttack.DamageTypeToString(DamageType.Physical, true);

        public override string CardText => $"Stabbing people through the heart";
    }
}
