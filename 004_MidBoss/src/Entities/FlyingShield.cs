/*
 * Defines a neutral, flying, medium-sized creature flagged both magical and mechanical, with
 * constant stats, the Tough ability and the default AI. Its adamancy of 13 is its highest base
 * behaviour value, and its toughness multiplier of 0.65 is its highest multiplier. Force (0.35)
 * and resistance (0.4) are its lowest multipliers.
 */
using Galsavel.Framework;

using MidBoss.Entities.Abilities;
using MidBoss.Entities.AI;
using MidBoss.Graphics;

namespace MidBoss.Entities
{
    [FormColor(Red = 217, Green = 175, Blue = 143, Opacity = 255)]
    [Hazard(2, Special = true, Variety = true)]
    [DeathSource(Verb = "knocked out")]
    [Spawnable("Flying shield")]
    public class FlyingShield : Mobile
    {
        public override string GraphicsResource { get { return "flying_shield"; } }

        public override int BaseSpeed { get { return 5; } }
        public override EntitySize BaseSize { get { return EntitySize.Medium; } }
        public override CreatureType Type { get { return CreatureType.Magical | CreatureType.Mechanical; } }

        public override int BaseViolence { get { return 10; } }
        public override int BaseCruelty { get { return 9; } }
        public override int BaseRelentlessness { get { return 8; } }
        public override int BaseAdamancy { get { return 13; } }

        public override double StrengthMultiplier { get { return 0.55; } }
        public override double PowerMultiplier { get { return 0.5; } }
        public override double FocusMultiplier { get { return 0.6; } }
        public override double ForceMultiplier { get { return 0.35; } }
        public override double ToughnessMultiplier { get { return 0.65; } }
        public override double ResistanceMultiplier { get { return 0.4; } }
        public override double ConstitutionMultiplier { get { return 0.6; } }
        public override double EnduranceMultiplier { get { return 0.55; } }
        public override double SpiritMultiplier { get { return 0.5; } }

        public override double CastChance { get { return 0.4; } }
        public override double DefensiveCastChance { get { return 0.5; } }

        public override double DetectionRate { get { return 0.4; } }

        /// <summary>
        /// Flies is overridden but Winged is not, so whatever the base Mobile returns for Winged
        /// applies to this class.
        /// </summary>
        public override bool Flies { get { return true; } }

        public override AggressionType BaseAggression { get { return AggressionType.Neutral; } }

        public override bool FreeFirstAbility { get { return false; } }

        public FlyingShield(long? id = null)
            : base(id)
        {
            // Tough is the one ability this constructor adds.
            AddAbility(new Tough(this));
        }

        protected override void CreateAI()
        {
            // The AI's base node is replaced with a DefaultAI built without arguments.
            AI.BaseNode = new DefaultAI();
        }
    }
}
