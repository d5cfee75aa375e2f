/*
 * Builds a melee attempt for the owning mobile from four children added in order: an aggro check,
 * a line-of-sight check, a reach test and the attack itself. Both private methods read the owner
 * through the Mobile property and return false or Failure when it is not an IMobile or has no
 * target.
 */
using Microsoft.Xna.Framework;
using Galsavel.Framework.AI;
using MidBoss.Combat;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities.AI
{
    public class AttemptMelee : SelectorConcurrent
    {
        #region Constructors

        public AttemptMelee()
        {
            // Check if the Mobile is aggroed
            Add(new ConditionAggro(false));

            // Check if the Mobile has line of sight to it's target
            Add(new ConditionLineOfSight(false, true));

            // Check if target is within reach
            BaseNode check = new NodeCondition(InReach);
            Add(check);

            // Attack the target
            check = new ActionSimple(Attack);
            Add(check);
        }

        #endregion

        #region Methods

        private bool InReach()
        {
            if (Mobile == null)
                return false;

            IMobile target = Mobile.Target;
            if (target == null)
                return false;

            // The mobile's own Reach is the range limit, so the distance allowed differs from
            // mobile to mobile.
            return Entity.InRange(Mobile.Position, target.Position, Mobile.Reach);
        }

        private NodeState Attack()
        {
            if (Mobile != null && Mobile.Target != null)
            {
                // A fresh MeleeAttack is built on every call and handed to the mobile.
                Mobile.Attack(new MeleeAttack(Mobile, Mobile.Target));
                return NodeState.Success;
            }

            return NodeState.Failure;
        }

        #endregion

        #region Properties

        private IMobile Mobile
        {
            get { return Owner as IMobile; }
        }

        #endregion
    }
}
