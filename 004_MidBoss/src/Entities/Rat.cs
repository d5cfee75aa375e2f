using MidBoss.Entities.Abilities;
using MidBoss.Entities.AI;

namespace MidBoss.Entities
{
    /// <summary>
    /// The plague rat of the first floors, the weakest of the tower's creatures and the first the imp meets.
    /// </summary>
    [FormColor(120, 96, 72)]
    [Hazard(1)]
    [DeathSource(Verb = "gnawed to death", Adjective = "rabid")]
    [Spawnable("Rat")]
    public class Rat : Mobile
    {
        public override string GraphicsResource { get { return "rat"; } }

        public override int BaseSpeed { get { return 5; } }
        public override EntitySize BaseSize { get { return EntitySize.Small; } }
        public override CreatureType Type { get { return CreatureType.Beast; } }
        public override int BaseViolence { get { return 9; } }
        public override int BaseCruelty { get { return 7; } }
        public override int BaseRelentlessness { get { return 8; } }
        public override int BaseAdamancy { get { return 6; } }
        public override double StrengthMultiplier { get { return 0.6; } }
        public override double PowerMultiplier { get { return 0.3; } }
        public override double FocusMultiplier { get { return 0.7; } }
        public override double ForceMultiplier { get { return 0.6; } }
        public override double ToughnessMultiplier { get { return 0.45; } }
        public override double ResistanceMultiplier { get { return 0.4; } }
        public override double ConstitutionMultiplier { get { return 0.5; } }
        public override double EnduranceMultiplier { get { return 0.6; } }
        public override double SpiritMultiplier { get { return 0.35; } }
        public override double CastChance { get { return 0.25; } }
        public override double DefensiveCastChance { get { return 0.3; } }
        public override double DetectionRate { get { return 0.7; } }

        /// <summary>
        /// A rat placed by the tutorial floor.
        /// </summary>
        public bool Tutorial { get; set; }

        /// <summary>
        /// The rat in front of the imp at the start: it does not envenom.
        /// </summary>
        public bool StartingRat { get; set; }

        public Rat(long? id = null) : base(id)
        {
            AddAbility(new Envenom(this));
            AddAbility(new Scurry(this));
        }

        protected override void CreateAI()
        {
            AI.BaseNode = new DefaultAI();
        }
    }
}
