using Microsoft.Xna.Framework;

using Galsavel.Framework.AI;
using MidBoss.Combat;

namespace MidBoss.Entities.AI
{
    /// <summary>
    /// Attack IMobile target using melee
    /// </summary>
    /// <remarks>
    /// AttemptMelee &gt; Chase
    /// </remarks>
    public class ChaseAndAttack : SelectorPriority
    {
        #region Constructors

        /// <summary>
        /// Meditate is added only when chaseRange is positive, the case in which Chase holds
        /// position near the target; MeanderAI is always the last child.
        /// </summary>
        public ChaseAndAttack(int chaseRange = 0)
        {
            Add(new AttemptMelee());
            Add(new Chase(chaseRange));

            if (chaseRange > 0)
            {
                Add(new Meditate());
            }
            
            Add(new MeanderAI());   
        }

        #endregion
    }
}
