/*
 * Passes when the owning mobile has line of sight to its current target's cell, and fails when
 * there is no mobile or no target.
 */
using Galsavel.Framework.AI;
using MidBoss.Combat;

namespace MidBoss.Entities.AI
{
    public class ConditionLineOfSight : NodeCondition
    {
        #region Variables

        /// <summary>
        /// Passed unchanged as the last argument of HasLineOfSight; Chase passes false and
        /// AttemptMelee passes true.
        /// </summary>
        private bool ability;

        #endregion

        #region Constructors

        public ConditionLineOfSight(bool runningOnFail, bool ability)
            : base(null, runningOnFail)
        {
            ConditionTest = HasLineOfSight;
            this.ability = ability;
        }

        #endregion

        #region Methods

        private bool HasLineOfSight()
        {
            if (Mobile == null)
                return false;

            IMobile target = Mobile.Target;
            if (target == null)
                return false;

            return Mobile.HasLineOfSight(target.X, target.Y, false, ability);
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
