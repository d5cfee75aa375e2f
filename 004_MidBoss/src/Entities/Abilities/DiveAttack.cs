/*
 * Dive Attack ability: a melee strike on an enemy within range, and the range grows by one for the
 * player with the Winged Cape bonus. Target queues a DiveAttackAttack with its animation. When the
 * queue starts that attack, Started checks the target again and either resolves the attack or
 * cancels it. The damage shown on the card is 80% of the owner's melee range.
 */
using Galsavel.Framework;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.Graphics;
using MidBoss.Items;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Swooping")]
    public class DiveAttack : Ability
    {
        public DiveAttack(IMobile owner)
            : base(owner, "Dive Attack", "abilityicon_dive_attack", false, false,
                true, 2, 10, 0, false, false, true, true, true, true)
        {
        }

        public override int BaseRange
        {
            get
            {
                // The cape bonus is read from Engine.Player, so it counts only when the owner is
                // the player.
                bool cape = Owner != null && Owner.IsPlayer && Engine.Player != null && Engine.Player.HasUniqueBonus(UniqueBonusType.WingedCape);
                return base.BaseRange + (cape ? 1 : 0);
            }
        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!IsValidTarget(target, source))
                return false;

            DiveAttackAttack attack = new DiveAttackAttack(source, target);
            attack.OnStart += Started;
            attack.Animation = new DiveAttackAnimation(attack);

            ActiveActions.AddToQueue(attack);

            return true;
        }

        private void Started(GameAction action)
        {
            MeleeAttack attack = action as MeleeAttack;

            if (attack == null)
            {
                action.Cancel();
                return;
            }

            // The target is checked again here because it may no longer be valid after waiting in
            // the queue.
            if (!IsValidTarget(attack.Target, action.Source))
            {
                action.Cancel();
                return;
            }

            attack.Resolve();
        }

        protected override string GetDesc()
        {
            return "You swoop down on an enemy up to " + Range + " tiles away, attacking at -20% damage.";
        }

        public override int GetMinDamage()
        {
            // With a melee minimum of 10, this gives 8 (10 * 0.8, rounded).
            return (MeleeAttack.GetMinDamage(Owner, true, false) * 0.8).Round();
        }

        public override int GetMaxDamage()
        {
            return (MeleeAttack.GetMaxDamage(Owner, true, false) * 0.8).Round();
        }

        public override string GetDamageType()
        {
            return BaseAttack.DamageTypeToString(DamageType.Physical, true);
        }

        public override string CardText
        {
            get { return "Diving from the dark"; }
        }
    }
}
