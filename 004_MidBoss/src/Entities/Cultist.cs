/*
 * Defines a spawnable mob whose constructor gives each new instance its own two abilities and one
 * mastery, all bound to that instance. Its overrides replace inherited values with fixed constants
 * for graphics key, speed, size, creature kind, personality scores, stat multipliers and cast and
 * detection rates. The class attributes supply its hazard rating, form color, death wording and
 * spawn name. Behaviour comes from the AI root node set in CreateAI, and weapon hits use a slash
 * trail emitter with blunt sparks.
 */
using Galsavel.Framework;
using Galsavel.Framework.AI;
using Galsavel.Framework.Xml;
using MidBoss.Entities.Abilities;
using MidBoss.Graphics;

namespace MidBoss.Entities
{
    [Hazard(Combat.HazardLevel.Low, Special = true, Variety = true)]
    [FormColor(98, 96, 110, 255, true)]
    [DeathSource(Verb = "sacrificed", Adjective = "brainwashed")]
    [Spawnable("Cultist")]
    public class Cultist : Mobile
    {
        #region Constructor

        /// <summary>
        /// The optional id goes straight to the base constructor, and a null id is passed through
        /// unchanged. StaffMaster is added before MagicArrow.
        /// </summary>
        public Cultist(long? id = null) : base(id)
        {
            AddAbility(new StaffMaster(this));
            AddAbility(new MagicArrow(this));

            // The masteries collection comes from the base class, and each cultist receives its
            // own new StaffMastery object.
            masteries.Add(new Masteries.StaffMastery());
        }

        #endregion Constructor

        #region Overridable properties

        public override string GraphicsResource
        {
            get { return "cultist"; }
        }
        public override int BaseSpeed
        {
            get { return 5; }
        }
        public override EntitySize BaseSize
        {
            get { return EntitySize.Medium; }
        }
        public override CreatureType Type
        {
            // The two flags are joined with bitwise OR, so this creature carries both the Magical
            // and the Humanoid flag in one value.
            get { return CreatureType.Magical | CreatureType.Humanoid; }
        }
        public override int BaseViolence
        {
            get { return 14; }
        }
        public override int BaseCruelty
        {
            get { return 6; }
        }
        public override int BaseRelentlessness
        {
            get { return 13; }
        }
        public override int BaseAdamancy
        {
            get { return 7; }
        }
        /// <summary>
        /// All nine stat multipliers here fall between 0.4 and 0.7, with Power highest at 0.7.
        /// </summary>
        public override double StrengthMultiplier
        {
            get { return 0.4; }
        }
        public override double PowerMultiplier
        {
            get { return 0.7; }
        }
        public override double FocusMultiplier
        {
            get { return 0.4; }
        }
        public override double ForceMultiplier
        {
            get { return 0.55; }
        }
        public override double ToughnessMultiplier
        {
            get { return 0.4; }
        }
        public override double ResistanceMultiplier
        {
            get { return 0.65; }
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
        /// The defensive cast chance (0.5) is set higher than the ordinary one (0.2).
        /// </summary>
        public override double CastChance
        {
            get { return 0.2; }
        }
        public override double DefensiveCastChance
        {
            get { return 0.5; }
        }
        public override double DetectionRate
        {
            get { return 0.5; }
        }
        
        #endregion Overridable properties

        #region Methods

        protected override void CreateAI()
        {
            // Uses the parameterless DefaultAI constructor.
            AI.BaseNode = new Entities.AI.DefaultAI();
        }

        /// <summary>
        /// Each call builds a new emitter for the given source and target.
        /// </summary>
        public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
        {
            // The initializer runs after the constructor, so HitSparkType ends up Blunt whatever
            // the constructor set.
            return new SlashWeaponEmitter(source, target, true)
            {
                HitSparkType = HitSparkType.Blunt
            };
        }

        #endregion Methods
    }
}
