/*
 * A Skeleton variant that can be spawned under its own key but is displayed as Skeleton, starts
 * out neutral and has no AI.
 */
using MidBoss.Graphics;
using Galsavel.Framework;
using MidBoss.Entities.AI;
using MidBoss.Combat;

namespace MidBoss.Entities.Special
{
    [Hazard(HazardLevel.VeryLow, Special = true)]
    [Spawnable("IntroSkeleton", DisplayName = "Skeleton")]
    public class IntroSkeleton : Skeleton
    {
        public override AggressionType BaseAggression => AggressionType.Neutral;

        public IntroSkeleton(long? id = null)
            : base(id: id)
        {
        }

        /// <summary>
        /// Because base.CreateAI() is not called, the inherited AI creation never runs for this
        /// entity.
        /// </summary>
        protected override void CreateAI()
        {
            // We want to skip the typical setup
        }
    }
}
