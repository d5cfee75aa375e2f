/*
 * Defines a small, neutral beast whose four base behaviour values are all 10, with constant stat
 * multipliers, the Fester ability and the default AI. It does not override Flies. Its constructor
 * sets a death rotation of pi radians before adding the ability.
 */
using Microsoft.Xna.Framework;

using Galsavel.Framework;

using MidBoss.Entities.Abilities;
using MidBoss.Entities.AI;
using MidBoss.Graphics;

namespace MidBoss.Entities
{
    /// <summary>
    /// The hazard attribute passes 1 here, where the bats and animated weapons alongside it pass 2.
    /// </summary>
    [FormColor(Red = 67, Green = 117, Blue = 78, Opacity = 255)]
    [Hazard(1, Special = true, Variety = true)]
    [DeathSource(Verb = "infested", Adjective = "diseased")]
    [Spawnable("Larva")]
    public class Larva : Mobile
    {
        public override string GraphicsResource { get { return "larva"; } }

        public override int BaseSpeed { get { return 5; } }
        public override EntitySize BaseSize { get { return EntitySize.Small; } }
        public override CreatureType Type { get { return CreatureType.Beast; } }

        public override int BaseViolence { get { return 10; } }
        public override int BaseCruelty { get { return 10; } }
        public override int BaseRelentlessness { get { return 10; } }
        public override int BaseAdamancy { get { return 10; } }

        /// <summary>
        /// Endurance has the highest multiplier (0.65) and power the lowest (0.4).
        /// </summary>
        public override double StrengthMultiplier { get { return 0.6; } }
        public override double PowerMultiplier { get { return 0.4; } }
        public override double FocusMultiplier { get { return 0.55; } }
        public override double ForceMultiplier { get { return 0.55; } }
        public override double ToughnessMultiplier { get { return 0.6; } }
        public override double ResistanceMultiplier { get { return 0.55; } }
        public override double ConstitutionMultiplier { get { return 0.6; } }
        public override double EnduranceMultiplier { get { return 0.65; } }
        public override double SpiritMultiplier { get { return 0.45; } }

        public override double CastChance { get { return 0.5; } }
        public override double DefensiveCastChance { get { return 0.5; } }

        public override double DetectionRate { get { return 0.4; } }

        public override AggressionType BaseAggression { get { return AggressionType.Neutral; } }

        public override bool FreeFirstAbility { get { return false; } }

        public Larva(long? id = null)
            : base(id)
        {
            // deathRotation is an inherited field. MathHelper.Pi is half a turn in radians (180
            // degrees). Setting it in the constructor gives every larva this value from creation.
            deathRotation = MathHelper.Pi;
            AddAbility(new Fester(this));
        }

        protected override void CreateAI()
        {
            // The AI's base node is replaced with a DefaultAI built without arguments.
            AI.BaseNode = new DefaultAI();
        }
    }
}
