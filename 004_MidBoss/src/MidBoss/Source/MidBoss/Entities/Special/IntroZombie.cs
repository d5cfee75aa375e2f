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
    [Hazard(HazardRating.Low, Special = true)]
    [Spawnable("IntroZombie", DisplayName = "Zombie")]
    public class IntroZombie : Zombie
    {
        public override AggressionType BaseAggression => AggressionType.Neutral;

        public IntroZombie(long? id = null)
            : base(id: id)
        {
        }

        protected override void CreateAI()
        {
            // We want to skip the typical setup
        }
    }
}
