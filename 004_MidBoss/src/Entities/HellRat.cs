/*
 * Defines the hell rat, a small monster made of constant overrides on Mobile. Attributes register
 * it as spawnable under "Hell rat" and give its hazard level and its death message verb and
 * adjective. The constructor sets its death rotation and adds its abilities, and CreateAI installs
 * the default AI.
 */
namespace MidBoss.Entities
{
	using System;
	using Entities;
	using Entities.Abilities;
	using Entities.AI;
	using Environments;
	using Graphics;
	
	[FormColor(130, 70, 0, 255, true)]
	[Hazard(Combat.HazardLevel.HellRat)]
	[DeathSource(Verb = "burnt to a crisp", Adjective = "volatile")]
	[Spawnable("Hell rat")]
	public class HellRat : Mobile
	{
		public override string GraphicsResource
		{
			get { return "hellrat"; }
		}
		public override int BaseSpeed
		{
			get { return 5; }
		}
		public override EntitySize BaseSize
		{
			get { return EntitySize.Small; }
		}
		public override CreatureType Type
		{
			// Combining Magical and Beast with OR means a flag test for either type matches, but a
			// test for Undead does not, so Horde never counts a hell rat.
			get { return CreatureType.Magical | CreatureType.Beast; }
		}
		public override int BaseViolence
		{
			get { return 39; }
		}
		public override int BaseCruelty
		{
			get { return 45; }
		}
		public override int BaseRelentlessness
		{
			get { return 39; }
		}
		public override int BaseAdamancy
		{
			get { return 33; }
		}
		public override double StrengthMultiplier
		{
			get { return 1.05; }
		}
		public override double PowerMultiplier
		{
			get { return 0.55; }
		}
		public override double FocusMultiplier
		{
			get { return 1.1; }
		}
		public override double ForceMultiplier
		{
			get { return 1.05; }
		}
		public override double ToughnessMultiplier
		{
			get { return 0.8; }
		}
		public override double ResistanceMultiplier
		{
			get { return 0.75; }
		}
		public override double ConstitutionMultiplier
		{
			get { return 0.85; }
		}
		public override double EnduranceMultiplier
		{
			get { return 0.95; }
		}
		public override double SpiritMultiplier
		{
			get { return 0.70; }
		}
		public override double CastChance
		{
			get { return 0.30; }
		}
		public override double DefensiveCastChance
		{
			get { return 0.3; }
		}
		public override double DetectionRate
		{
			get { return 0.75; }
		}
		/// <summary>
		/// Unlike Ghoul, this class overrides BaseAggression and returns Hostile.
		/// </summary>
		public override AggressionType BaseAggression
		{
			get { return AggressionType.Hostile; }
		}
		
		
		public HellRat(long? id = null)
			: base(id)
		{
			// Math.PI radians is a half turn; it is cast to float to fit the deathRotation field.
			this.deathRotation = (float)Math.PI;
			
			// Seven abilities are added in this order, each bound to this rat as its owner.
			this.AddAbility(new FlameStrike(this));
			this.AddAbility(new Scurry(this));
			this.AddAbility(new Agile(this));
			this.AddAbility(new Charge(this));
			this.AddAbility(new Inferno(this));
			this.AddAbility(new Explosion(this));
			this.AddAbility(new Volatile(this));
		}

		/// <summary>
		/// Like Ghoul, each rat gets its own fresh DefaultAI as its AI root node.
		/// </summary>
		protected override void CreateAI()
		{
			this.AI.BaseNode = new DefaultAI();
		}
	}
}
