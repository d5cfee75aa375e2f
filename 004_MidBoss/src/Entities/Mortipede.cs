/*
 * Defines the Mortipede as a spawnable Medium Mobile made of constant overrides. Attributes give
 * its spawn name, hazard level, death message and form colour. The properties return base stats,
 * multipliers, cast chances and a detection rate. The constructor sets an inherited death rotation
 * and then attaches five abilities, and CreateAI installs a DefaultAI base node.
 */
using System;
using MidBoss.Graphics;
using MidBoss.Entities.AI;
using MidBoss.Entities.Abilities;

namespace MidBoss.Entities
{
	[Spawnable("Mortipede")]
	[Hazard(Combat.HazardLevel.Mortipede)]
	[DeathSource(Verb = "scared to death", Adjective = "creepy crawly")]
	[FormColor(107, 111, 72)]
	public class Mortipede : Mobile
	{
		public override string GraphicsResource {
			get { return "mortipede"; }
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
			// Type is the single Beast flag, which makes it the only creature among these without
			// the Humanoid flag.
			get { return CreatureType.Beast; }
		}
		
		public override int BaseViolence {
			get { return 25; }
		}
		
		public override int BaseCruelty {
			// Cruelty 34 is its highest base stat, exactly double its Relentlessness and Adamancy
			// of 17.
			get { return 34; }
		}
		
		public override int BaseRelentlessness {
			get { return 17; }
		}
		
		public override int BaseAdamancy {
			get { return 17; }
		}
		
		public override double StrengthMultiplier
		{
			get { return 0.65; }
		}
		
		public override double PowerMultiplier
		{
			get { return 0.65; }
		}
		
		public override double FocusMultiplier
		{
			get { return 0.45; }
		}
		
		/// <summary>
		/// Force at 0.95 is its highest multiplier, and Focus at 0.45 its lowest.
		/// </summary>
		public override double ForceMultiplier
		{
			get { return 0.95; }
		}
		
		public override double ToughnessMultiplier
		{
			get { return 0.6; }
		}
		
		public override double ResistanceMultiplier
		{
			get { return 0.8; }
		}
		
		public override double ConstitutionMultiplier
		{
			get { return 0.7; }
		}
		
		public override double EnduranceMultiplier
		{
			get { return 0.7; }
		}
		
		public override double SpiritMultiplier
		{
			get { return 0.7; }
		}
		
		public override double CastChance {
			get { return 0.33; }
		}
		
		public override double DefensiveCastChance {
			get { return 0.50; }
		}
		
		public override double DetectionRate {
			// A detection rate of 0.58 is the lowest of the four creatures here.
			get { return 0.58; }
		}
		
		public Mortipede(long? id = null) : base(id)
		{
			// deathRotation is an inherited field. Mortipede is the only one of these creatures
			// that sets it, to π converted to float, and it does so before any ability is added.
			deathRotation = (float)Math.PI;
			AddAbility(new Fear(this));
			AddAbility(new Envenom(this));
			AddAbility(new Paralytic(this));
			AddAbility(new Retaliation(this));
			AddAbility(new NightmareFuel(this));
		}

		protected override void CreateAI ()
		{
			AI.BaseNode = new DefaultAI(0);
		}
		
	}
}
