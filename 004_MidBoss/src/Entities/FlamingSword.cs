/*
 * Defines a hostile flying sword of medium size, flagged both magical and mechanical, with
 * constant stats, a single FlameStrike ability and the default AI. Its base aggression is hostile,
 * while the bats, shield and larva alongside it are neutral. It also replaces the weapon trail
 * emitter with a slash emitter whose hit sparks are the bladed kind.
 */
using Galsavel.Framework;

using MidBoss.Entities.Abilities;
using MidBoss.Entities.AI;
using MidBoss.Graphics;

namespace MidBoss.Entities
{
    [FormColor(Red = 130, Green = 70, Blue = 0, Opacity = 255)]
    [Hazard(2, Special = true, Variety = true)]
    [DeathSource(Verb = "flambed")]
    [Spawnable("Flaming sword")]
    public class FlamingSword : Mobile
    {
        public override string GraphicsResource { get { return "fire_sword"; } }

        public override int BaseSpeed { get { return 5; } }
        public override EntitySize BaseSize { get { return EntitySize.Medium; } }
        /// <summary>
        /// The two CreatureType flags are combined with a bitwise or, so the sword carries both the
        /// magical and the mechanical flag.
        /// </summary>
        public override CreatureType Type { get { return CreatureType.Magical | CreatureType.Mechanical; } }

        /// <summary>
        /// Violence at 15 is the highest of its four base behaviour values.
        /// </summary>
        public override int BaseViolence { get { return 15; } }
        public override int BaseCruelty { get { return 9; } }
        public override int BaseRelentlessness { get { return 8; } }
        public override int BaseAdamancy { get { return 8; } }

        public override double StrengthMultiplier { get { return 0.65; } }
        public override double PowerMultiplier { get { return 0.5; } }
        public override double FocusMultiplier { get { return 0.6; } }
        public override double ForceMultiplier { get { return 0.35; } }
        public override double ToughnessMultiplier { get { return 0.55; } }
        public override double ResistanceMultiplier { get { return 0.4; } }
        public override double ConstitutionMultiplier { get { return 0.55; } }
        public override double EnduranceMultiplier { get { return 0.6; } }
        public override double SpiritMultiplier { get { return 0.5; } }

        public override double CastChance { get { return 0.4; } }
        public override double DefensiveCastChance { get { return 0.5; } }

        public override double DetectionRate { get { return 0.4; } }

        public override bool Flies { get { return true; } }
        public override AggressionType BaseAggression { get { return AggressionType.Hostile; } }

        public override bool FreeFirstAbility { get { return false; } }

        public FlamingSword(long? id = null)
            : base(id)
        {
            // The ability is added in the constructor, so the sword has its attack from creation.
            AddAbility(new FlameStrike(this));
        }

        protected override void CreateAI()
        {
            AI.BaseNode = new DefaultAI();
        }

        /// <summary>
        /// A new emitter is built for each source and target pair passed in. The object initializer
        /// sets HitSparkType immediately after construction.
        /// </summary>
        public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
        {
            return new SlashWeaponEmitter(source, target) { HitSparkType = HitSparkType.Bladed };
        }
    }
}
