/*
 * Performs a single melee attack with its own animation. Target validates the target and queues a
 * BodySlamAttack, and when the queue starts that attack, Started checks the target again and
 * resolves it. The damage range scales the owner's normal melee range upward.
 */
using System.Linq;
using Galsavel.Framework;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.Graphics;
using MidBoss.Items;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Heavy")]
    public class BodySlam : Ability
    {
        public BodySlam(IMobile owner)
            : base(owner, "Body Slam", "abilityicon_body_slam", false, false,
                true, 1, 10, 0, false, false, true, true, true, true)
        {
        }

        /// <summary>
        /// Returns false without queuing anything when the target is invalid; otherwise the attack
        /// is queued and true is returned before the attack has run.
        /// </summary>
        public override bool Target(IAttackable target, IMobile source)
        {
            if (!IsValidTarget(target, source))
                return false;

            BodySlamAttack attack = new BodySlamAttack(source, target);
            attack.OnStart += Started;
            attack.Animation = new BodySlamAnimation(attack);

            ActiveActions.AddToQueue(attack);

            return true;
        }

        /// <summary>
        /// Validity is checked again at start time because the attack runs from the queue after
        /// Target returned. Anything that is not a MeleeAttack, or whose target is no longer valid,
        /// is cancelled instead of resolved.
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

            if (!IsValidTarget(target, source))
            {
                action.Cancel();
                return;
            }

            attack.Resolve();
        }

        protected override string GetDesc()
        {
            return "You fling yourself at the enemy, attacking at +25%/+50% minimum/maximum damage but with a 20% penalty to accuracy.";
        }

        /// <summary>
        /// Scales the owner's melee minimum by 1.25; for example, a minimum of 8 gives 10.
        /// </summary>
        public override int GetMinDamage()
        {
            return (MeleeAttack.GetMinDamage(Owner, true, false) * 1.25).Round();
        }

        /// <summary>
        /// Scales the melee maximum by 1.5; for example, a maximum of 12 gives 18.
        /// </summary>
        public override int GetMaxDamage()
        {
            return (MeleeAttack.GetMaxDamage(Owner, true, false) * 1.5).Round();
        }

        public override string GetDamageType()
        {
            return BaseAttack.DamageTypeToString(DamageType.Physical, true);
        }

        public override string CardText
        {
            get { return "Body slamming from the air"; }
        }
    }
}
