/*
 * A Zombie variant that can be spawned under its own key but is displayed as Zombie, starts out
 * neutral and has no AI.
 */
using MidBoss.Graphics;
using Galsavel.Framework;
using MidBoss.Entities.AI;
using MidBoss.Combat;

namespace MidBoss.Entities.Special
{
    [Hazard(HazardLevel.Low, Special = true)]
    [Spawnable("IntroZombie", DisplayName = "Zombie")]
    public class IntroZombie : Zombie
    {
        public override AggressionType BaseAggression => AggressionType.Neutral;

        public IntroZombie(long? id = null)
            : base(id: id)
        {
        }

        /// <summary>
        /// Without a call to base.CreateAI(), none of the Zombie AI is created.
        /// </summary>
        protected override void CreateAI()
        {
            // We want to skip the typical setup
        }
    }
}
