/*
 * Adds AttemptAbility ahead of ChaseAndAttack, passing chaseRange through to the chase.
 */
using Microsoft.Xna.Framework;
using Galsavel.Framework.AI;
using MidBoss.Combat;

namespace MidBoss.Entities.AI
{
    public class DefaultAI : SelectorPriority
    {
        #region Constructors

        public DefaultAI(int chaseRange = 0)
        {
            Add(new AttemptAbility());
            Add(new ChaseAndAttack(chaseRange));

            Mode = PrioritySelectorMode.First;   
        }

        #endregion
    }
}
