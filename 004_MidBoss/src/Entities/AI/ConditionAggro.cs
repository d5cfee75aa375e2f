using Galsavel.Framework.AI;
using MidBoss.Entities;

namespace MidBoss.Entities.AI
{
    /// <summary>
    /// Passes when the owning mobile exists and its Aggro flag is set.
    /// </summary>
    public class ConditionAggro : NodeCondition
    {
        #region Constructors

        public ConditionAggro(bool runningOnFail)
            : base(null, runningOnFail)
        {
            // The test is assigned here because an instance method can't be referenced in the base
            // constructor call.
            ConditionTest = IsAggro;
        }

        #endregion

        #region Methods

        private bool IsAggro()
        {
            return Mobile != null && Mobile.Aggro;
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
