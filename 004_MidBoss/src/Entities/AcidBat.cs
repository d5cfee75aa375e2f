/*
 * Defines a tiny creature that flies and is winged, with fixed base stats and stat multipliers.
 * Every value is returned as a constant, so every instance shares them. The constructor passes its
 * optional id to the base Mobile and gives the creature one ability, AcidPuddle, and CreateAI
 * installs a DefaultAI as the AI's base node.
 */
using Galsavel.Framework;

using MidBoss.Entities.Abilities;
using MidBoss.Entities.AI;
using MidBoss.Graphics;

namespace MidBoss.Entities
{
    /// <summary>
    /// Form color is given as red, green and blue components at full opacity (255). The other
    /// attributes carry its hazard entry, its death message wording and its spawn name.
    /// </summary>
    [FormColor(Red = 52, Green = 134, Blue = 26, Opacity = 255)]
    [Hazard(2, Special = true, Variety = true)]
    [DeathSource(Verb = "melted", Adjective = "tiny")]
    [Spawnable("Acid bat")]
    public class AcidBat : Mobile
    {
        public override string GraphicsResource { get { return "acid_bat"; } }

        public override int BaseSpeed { get { return 5; } }
        public override EntitySize BaseSize { get { return EntitySize.Tiny; } }
        public override CreatureType Type { get { return CreatureType.Beast; } }

        public override int BaseViolence { get { return 10; } }
        public override int BaseCruelty { get { return 13; } }
        public override int BaseRelentlessness { get { return 10; } }
        public override int BaseAdamancy { get { return 7; } }

        /// <summary>
        /// The nine multipliers range from 0.35 for power up to 0.6 for focus, force and spirit.
        /// </summary>
        public override double StrengthMultiplier { get { return 0.45; } }
        public override double PowerMultiplier { get { return 0.35; } }
        public override double FocusMultiplier { get { return 0.6; } }
        public override double ForceMultiplier { get { return 0.6; } }
        public override double ToughnessMultiplier { get { return 0.4; } }
        public override double ResistanceMultiplier { get { return 0.55; } }
        public override double ConstitutionMultiplier { get { return 0.5; } }
        public override double EnduranceMultiplier { get { return 0.55; } }
        public override double SpiritMultiplier { get { return 0.6; } }

        public override double CastChance { get { return 0.4; } }
        public override double DefensiveCastChance { get { return 0.5; } }

        public override double DetectionRate { get { return 0.4; } }

        public override bool Flies { get { return true; } }
        public override bool Winged { get { return true; } }

        public override AggressionType BaseAggression { get { return AggressionType.Neutral; } }

        public override bool FreeFirstAbility { get { return false; } }

        public AcidBat(long? id = null)
            : base(id)
        {
            // The ability is added in the constructor, so each new bat has it from creation,
            // whether or not it was given an id.
            AddAbility(new AcidPuddle(this));
        }

        protected override void CreateAI()
        {
            AI.BaseNode = new DefaultAI();
        }
    }
}
