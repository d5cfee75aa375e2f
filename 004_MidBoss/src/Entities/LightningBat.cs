/*
 * Defines a spawnable tiny flying beast with one Zap ability. Its overrides return fixed values
 * for graphics key, speed, size, creature kind, personality scores and stat multipliers. Unlike
 * the other mob types here, it also overrides flight, wings, base aggression and FreeFirstAbility.
 * Its AI root is a DefaultAI built with an argument of 2.
 */
using Galsavel.Framework;
using Galsavel.Framework.AI;
using Galsavel.Framework.Xml;
using MidBoss.Entities.Abilities;

namespace MidBoss.Entities
{
    [Spawnable("Lightning bat")]
    [FormColor(35, 95, 123, 255, true)]
    [Hazard(Combat.HazardLevel.Low, Special = true, Variety = true)]
    [DeathSource(Verb = "singed", Adjective = "tiny")]
    public class LightningBat : Mobile
    {
        #region Constructor

        /// <summary>
        /// The only ability is a Zap bound to this instance, and no mastery is added.
        /// </summary>
        public LightningBat(long? id = null) : base(id)
        {
            AddAbility(new Zap(this));
        }

        #endregion Constructor

        #region Overridable properties

        public override string GraphicsResource
        {
            get { return "lightning_bat"; }
        }
        public override int BaseSpeed
        {
            get { return 5; }
        }
        public override EntitySize BaseSize
        {
            // This is the smallest size used in these mob types; Cultist is Medium.
            get { return EntitySize.Tiny; }
        }
        public override CreatureType Type
        {
            get { return CreatureType.Beast; }
        }
        public override int BaseViolence
        {
            get { return 13; }
        }
        public override int BaseCruelty
        {
            get { return 10; }
        }
        public override int BaseRelentlessness
        {
            get { return 10; }
        }
        public override int BaseAdamancy
        {
            get { return 7; }
        }
        public override double StrengthMultiplier
        {
            get { return 0.6; }
        }
        public override double PowerMultiplier
        {
            get { return 0.6; }
        }
        public override double FocusMultiplier
        {
            get { return 0.4; }
        }
        public override double ForceMultiplier
        {
            // Force is the lowest multiplier here at 0.35, and Strength and Power are the highest
            // at 0.6.
            get { return 0.35; }
        }
        public override double ToughnessMultiplier
        {
            get { return 0.4; }
        }
        public override double ResistanceMultiplier
        {
            get { return 0.55; }
        }
        public override double ConstitutionMultiplier
        {
            get { return 0.5; }
        }
        public override double EnduranceMultiplier
        {
            get { return 0.55; }
        }
        public override double SpiritMultiplier
        {
            get { return 0.6; }
        }
        /// <summary>
        /// This cast chance is 0.4, twice Cultist's 0.2, while the defensive chance is the same
        /// 0.5.
        /// </summary>
        public override double CastChance
        {
            get { return 0.4; }
        }
        public override double DefensiveCastChance
        {
            get { return 0.5; }
        }
        public override double DetectionRate
        {
            get { return 0.4; }
        }
        /// <summary>
        /// Flies and Winged are separate flags, and both are set true for this creature.
        /// </summary>
        public override bool Flies
        {
            get { return true; }
        }
        public override bool Winged
        {
            get { return true; }
        }
        public override AggressionType BaseAggression
        {
            // Cultist leaves this property inherited, while this creature sets it to Neutral.
            get { return AggressionType.Neutral; }
        }
        public override bool FreeFirstAbility
        {
            // Returns false, replacing the inherited value.
            get { return false; }
        }

        #endregion Overridable properties

        #region Methods

        protected override void CreateAI()
        {
            // Passes 2 to DefaultAI, where Cultist uses the parameterless constructor.
            AI.BaseNode = new Entities.AI.DefaultAI(2);
        }

        #endregion Methods
    }
}
