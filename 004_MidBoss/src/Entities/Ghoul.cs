/*
 * Defines the ghoul monster as a fixed set of overrides on Mobile. Its attributes register it as
 * spawnable under "Ghoul" and set its hazard level and death message. Its properties return
 * constant speed, size, creature flags, temperament values, stat multipliers, and cast and
 * detection chances. The constructor gives it its abilities, and CreateAI gives it the default AI.
 */
namespace MidBoss.Entities
{
	using System;
	using Entities;
	using Entities.Abilities;
	using Entities.AI;
	using Environments;
	using GUI;
	using Galsavel.Framework;
	
	[FormColor(136, 161, 112, 255, true)]
	[Hazard(Combat.HazardLevel.Ghoul)]
	[DeathSource(CustomFormat = "didn't plan for fast zombies!")]
	[Spawnable("Ghoul")]
	public class Ghoul : Mobile
	{
		public override string GraphicsResource
		{
			get { return "ghoul"; }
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
			// The two flags are combined with a bitwise OR, so a test such as
			// HasFlag(CreatureType.Undead), which Horde uses to count allies, matches a ghoul.
			get { return CreatureType.Undead | CreatureType.Humanoid; }
		}
		public override int BaseViolence
		{
			get { return 63; }
		}
		public override int BaseCruelty
		{
			get { return 31; }
		}
		public override int BaseRelentlessness
		{
			get { return 66; }
		}
		public override int BaseAdamancy
		{
			get { return 44; }
		}
		public override double StrengthMultiplier
		{
			get { return 1.25; }
		}
		public override double PowerMultiplier
		{
			get { return 0.70; }
		}
		public override double FocusMultiplier
		{
			get { return 1.10; }
		}
		public override double ForceMultiplier
		{
			get { return 0.95; }
		}
		public override double ToughnessMultiplier
		{
			get { return 0.9; }
		}
		public override double ResistanceMultiplier
		{
			get { return 0.85; }
		}
		public override double ConstitutionMultiplier
		{
			get { return 1.4; }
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
			get { return 0.35; }
		}
		public override double DefensiveCastChance
		{
			get { return 0.5; }
		}
		public override double DetectionRate
		{
			get { return 0.65; }
		}
		
		
		/// <summary>
		/// The optional id is passed to Mobile unchanged; the abilities are added only after the
		/// base constructor has run, in the order listed.
		/// </summary>
		public Ghoul(long? id = null)
			: base(id)
		{
			this.AddAbility(new BodySlam(this));
			this.AddAbility(new Infection(this));
			this.AddAbility(new Rot(this));
			this.AddAbility(new Rust(this));
			this.AddAbility(new Horde(this));
			
			// Vomit and Enrage are added like the five above; the blank line does not change how
			// they are registered.
			this.AddAbility(new Vomit(this));
			this.AddAbility(new Enrage(this));
		}

		/// <summary>
		/// Each ghoul gets its own new DefaultAI instance as the root node of its AI.
		/// </summary>
		protected override void CreateAI()
		{
			this.AI.BaseNode = new DefaultAI();
		}
	}
}
