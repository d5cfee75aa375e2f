/*
 * Defines a tiny creature that flies and is winged, flagged both magical and beast, with constant
 * stats, the MagicArrow ability and a DefaultAI built with a chase range of 2. Among the small
 * creatures here, it is the only one that passes an argument to its AI. Its resistance multiplier
 * of 0.7 is its highest, and toughness and focus at 0.35 are its lowest.
 */
using Galsavel.Framework;

using MidBoss.Entities.Abilities;
using MidBoss.Entities.AI;
using MidBoss.Graphics;

namespace MidBoss.Entities
{
    [FormColor(Red = 204, Green = 119, Blue = 214, Opacity = 255)]
    [Hazard(2, Special = true, Variety = true)]
    [DeathSource(Verb = "poked to death", Adjective = "tiny")]
    [Spawnable("Magic bat")]
    public class MagicBat : Mobile
    {
        public override string GraphicsResource { get { return "magic_bat"; } }

        public override int BaseSpeed { get { return 5; } }
        public override EntitySize BaseSize { get { return EntitySize.Tiny; } }
        public override CreatureType Type { get { return CreatureType.Magical | CreatureType.Beast; } }

        public override int BaseViolence { get { return 14; } }
        public override int BaseCruelty { get { return 6; } }
        public override int BaseRelentlessness { get { return 12; } }
        public override int BaseAdamancy { get { return 8; } }

        public override double StrengthMultiplier { get { return 0.45; } }
        public override double PowerMultiplier { get { return 0.6; } }
        public override double FocusMultiplier { get { return 0.35; } }
        public override double ForceMultiplier { get { return 0.6; } }
        public override double ToughnessMultiplier { get { return 0.35; } }
        public override double ResistanceMultiplier { get { return 0.7; } }
        public override double ConstitutionMultiplier { get { return 0.5; } }
        public override double EnduranceMultiplier { get { return 0.55; } }
        public override double SpiritMultiplier { get { return 0.6; } }

        /// <summary>
        /// Cast chance is 0.3, lower than the 0.4 or 0.5 of the other fixed-stat creatures here.
        /// Its defensive cast chance matches their 0.5.
        /// </summary>
        public override double CastChance { get { return 0.3; } }
        public override double DefensiveCastChance { get { return 0.5; } }

        public override double DetectionRate { get { return 0.4; } }

        public override bool Flies { get { return true; } }
        public override bool Winged { get { return true; } }

        public override AggressionType BaseAggression { get { return AggressionType.Neutral; } }

        public override bool FreeFirstAbility { get { return false; } }

        public MagicBat(long? id = null)
            : base(id)
        {
            // MagicArrow is the one ability this constructor adds.
            AddAbility(new MagicArrow(this));
        }

        protected override void CreateAI()
        {
            // chaseRange is passed by name, so any other DefaultAI parameters keep their defaults.
            AI.BaseNode = new DefaultAI(chaseRange: 2);
        }
    }
}
