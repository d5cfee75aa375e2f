using MidBoss.Graphics;
using Galsavel.Framework;
using Galsavel.Framework.Maps;
using Galsavel.Framework.Graphics;
using MidBoss.Entities.AI;
using MidBoss.Entities.Conditions;
using MidBoss.Entities.Skills;
using MidBoss.Combat;
using MidBoss.Entities.Actions;

namespace MidBoss.Entities.Special
{
    [Hazard(HazardRating.VeryLow, Special = true)]
    [Spawnable("IntroSkeleton", DisplayName = "Skeleton")]
    public class IntroSkeleton : Skeleton
    {
        public override AggressionType BaseAggression => AggressionType.Neutral;

        public IntroSkeleton(long? id = null)
            : base(id: id)
        {
        }

        protected override void CreateAI()
        {
            // We want to skip the typical setup
        }
    }
}
