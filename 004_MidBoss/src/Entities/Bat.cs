/*
 * Defines the vampire bat, a small flying beast. Its class attributes set its hazard level, form
 * colour, death wording and spawn name. The property overrides fix its speed, temperament values
 * and per-stat multipliers, and the constructor gives it four abilities. CreateAI installs a
 * DefaultAI node, built with the argument 2, as the root of its behaviour.
 */
using Galsavel.Framework.AI;
using Microsoft.Xna.Framework;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.AI;
using MidBoss.GUI;
using MidBoss.Items;
using System;

namespace MidBoss.Entities
{
    /// <summary>
    /// Class-level metadata: a hazard value of 2, an RGB form colour, the death verb and adjective,
    /// and the name it spawns under.
    /// </summary>
    [Hazard(2)]
    [FormColor(16, 49, 10)]
    [DeathSource(Verb = "sucked dry", Adjective = "thirsty")]
    [Spawnable("Vampire bat")]
    public class Bat : Mobile
    {
        public override string GraphicsResource { get { return "bat"; } }
        public override int BaseSpeed { get { return 5; } }
        public override EntitySize BaseSize { get { return EntitySize.Small; } }
        public override CreatureType Type { get { return CreatureType.Beast; } }
        public override int BaseViolence { get { return 13; } }
        public override int BaseCruelty { get { return 5; } }
        public override int BaseRelentlessness { get { return 11; } }
        public override int BaseAdamancy { get { return 7; } }
        /// <summary>
        /// The per-stat multipliers all lie between 0.35 and 0.7 for this creature; each one feeds
        /// the matching stat in the base class.
        /// </summary>
        public override double StrengthMultiplier { get { return 0.35; } }
        public override double PowerMultiplier { get { return 0.7; } }
        public override double FocusMultiplier { get { return 0.35; } }
        public override double ForceMultiplier { get { return 0.6; } }
        public override double ToughnessMultiplier { get { return 0.35; } }
        public override double ResistanceMultiplier { get { return 0.7; } }
        public override double ConstitutionMultiplier { get { return 0.5; } }
        public override double EnduranceMultiplier { get { return 0.55; } }
        public override double SpiritMultiplier { get { return 0.6; } }
        public override double CastChance { get { return 0.35; } }
        public override double DefensiveCastChance { get { return 0.5; } }
        public override double DetectionRate { get { return 0.75; } }
        /// <summary>
        /// A bat both flies and is winged; the two flags are separate overrides, so other creatures
        /// may set only one of them.
        /// </summary>
        public override bool Flies { get { return true; } }
        public override bool Winged { get { return true; } }
        public override AggressionType BaseAggression { get { return AggressionType.Neutral; } }

        /// <summary>
        /// The optional id is passed straight to the base constructor, so a null id leaves the
        /// choice of identity to Mobile.
        /// </summary>
        public Bat(long? id = null) : base(id)
        {
            // Each ability is built with this bat as its owner and added in this order: life
            // leech, innocuous, dive attack and hard target.
            AddAbility(new LifeLeech(this));
            AddAbility(new Innocuous(this));
            AddAbility(new DiveAttack(this));
            AddAbility(new HardTarget(this));
        }

        /// <summary>
        /// This replaces the base AI root with DefaultAI(2); it sets only BaseNode on the existing
        /// AI object.
        /// </summary>
        protected override void CreateAI()
        {
            AI.BaseNode = new DefaultAI(2);
        }
    }
}
