/*
 * Defines the Megataur mini-boss, a huge beast-humanoid whose behavior comes from its stat
 * overrides and the eight abilities its constructor attaches, driven by the default AI. It keeps
 * no activation state or inventory of its own.
 */
using System;
using MidBoss.Combat;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Items;
using Galsavel.Framework.AI;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Masteries;

namespace MidBoss.Entities
{
    [Hazard(HazardLevel.MiniBoss)]
    [DeathSource(Verb = "stepped on", Adjective = "massive")]
    [FormColor(141, 96, 66, 255, true)]
    [Spawnable("Megataur")]
    public class Megataur : Mobile
    {
        public override string GraphicsResource { get { return "megataur"; } }
        public override int BaseSpeed { get { return 5; } }
        /// <summary>
        /// Huge size, with toughness 1.2 and strength 1.15 against power and spirit of 0.5, makes
        /// it a physical brute.
        /// </summary>
        public override EntitySize BaseSize { get { return EntitySize.Huge; } }
        public override CreatureType Type { get { return CreatureType.Beast | CreatureType.Humanoid; } }
        public override int BaseViolence { get { return 93; } }
        public override int BaseCruelty { get { return 58; } }
        public override int BaseRelentlessness { get { return 79; } }
        public override int BaseAdamancy { get { return 86; } }
        public override double StrengthMultiplier { get { return 1.15; } }
        public override double PowerMultiplier { get { return 0.5; } }
        public override double FocusMultiplier { get { return 0.75; } }
        public override double ForceMultiplier { get { return 0.75; } }
        public override double ToughnessMultiplier { get { return 1.2; } }
        public override double ResistanceMultiplier { get { return 0.7; } }
        public override double ConstitutionMultiplier { get { return 1.05; } }
        public override double EnduranceMultiplier { get { return 0.95; } }
        public override double SpiritMultiplier { get { return 0.5; } }
        public override double CastChance { get { return 0.3; } }
        public override double DefensiveCastChance { get { return 0.5; } }
        /// <summary>
        /// Its detection rate of 0.75 is far below the lich lords' 10.
        /// </summary>
        public override double DetectionRate { get { return 0.75; } }

        /// <summary>
        /// Eight abilities are attached at construction, and leather armor is its only mastery.
        /// </summary>
        public Megataur(long? id = null) : base(id)
        {
            this.AddAbility(new Charge(this));
            this.AddAbility(new Tough(this));
            this.AddAbility(new BodySlam(this));
            this.AddAbility(new Bloodlust(this));
            this.AddAbility(new ArmorMaster(this));
            this.AddAbility(new Colossus(this));
            this.AddAbility(new Stomp(this));
            this.AddAbility(new Overpower(this));
            this.masteries.Add(new LeatherArmorMastery());
        }

		/// <summary>
		/// The shared DefaultAI is used as the root behavior node.
		/// </summary>
		protected override void CreateAI()
        {
            this.AI.BaseNode = new AI.DefaultAI();
		}
    }
}
