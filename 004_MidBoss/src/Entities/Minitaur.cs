/*
 * Defines the Minitaur as a spawnable Large Mobile built only from constant overrides. Attributes
 * carry its spawn name, form colour, hazard level and death message. The properties return its
 * base stats, multipliers, cast chances and detection rate, and the constructor attaches five
 * abilities. It adds no masteries and, unlike Ghost and Warlock, keeps the inherited weapon trail
 * emitter, so CreateAI is its only customisation beyond the constants.
 */
using System;
using MidBoss.Graphics;
using MidBoss.Entities.AI;
using MidBoss.Entities.Abilities;

namespace MidBoss.Entities
{
	[Spawnable("Minitaur")]
	[FormColor(104, 84, 24)]
	[Hazard(Combat.HazardLevel.Minitaur)]
	[DeathSource(Verb = "beaten to a pulp", Adjective = "angry")]
	public class Minitaur : Mobile
	{
		public override string GraphicsResource {
			get { return "minitaur"; }
		}
		
		public override int BaseSpeed
		{
			get { return 5; }
		}
		
		public override EntitySize BaseSize
		{
			get { return EntitySize.Large; }
		}
		
		public override CreatureType Type
		{
			// The OR-ed flags make it count as both Beast and Humanoid.
			get { return CreatureType.Beast | CreatureType.Humanoid; }
		}
		
		public override int BaseViolence {
			get { return 25; }
		}
		
		public override int BaseCruelty {
			get { return 20; }
		}
		
		public override int BaseRelentlessness {
			// Adamancy 39 and Relentlessness 33 are its strongest base stats, well above Cruelty
			// at 20.
			get { return 33; }
		}
		
		public override int BaseAdamancy {
			get { return 39; }
		}
		
		public override double StrengthMultiplier
		{
			get { return 0.9; }
		}
		
		public override double PowerMultiplier
		{
			get { return 0.7; }
		}
		
		public override double FocusMultiplier
		{
			get { return 0.7; }
		}
		
		public override double ForceMultiplier
		{
			get { return 0.5; }
		}
		
		/// <summary>
		/// Toughness at 1.1 is the only multiplier here above 1.0, with Constitution at exactly
		/// 1.0; Force at 0.5 is the lowest.
		/// </summary>
		public override double ToughnessMultiplier
		{
			get { return 1.1; }
		}
		
		public override double ResistanceMultiplier
		{
			get { return 0.75; }
		}
		
		public override double ConstitutionMultiplier
		{
			get { return 1.0; }
		}
		
		public override double EnduranceMultiplier
		{
			get { return 0.9; }
		}
		
		public override double SpiritMultiplier
		{
			get { return 0.7; }
		}
		
		public override double CastChance {
			get { return 0.3; }
		}
		
		/// <summary>
		/// A defensive cast chance of 0.50 is higher than its offensive 0.3.
		/// </summary>
		public override double DefensiveCastChance {
			get { return 0.50; }
		}
		
		public override double DetectionRate {
			get { return 0.75; }
		}
		
		/// <summary>
		/// Only abilities are registered here, so the masteries collection stays as Mobile leaves
		/// it.
		/// </summary>
		public Minitaur(long? id = null) : base(id)
		{
			AddAbility(new Charge(this));
			AddAbility(new Gore(this));
			AddAbility(new BodySlam(this));
			AddAbility(new Tough(this));
			AddAbility(new Bloodlust(this));
		}

		protected override void CreateAI ()
		{
			// Uses the same DefaultAI(0) base node as Ghost and Mortipede.
			AI.BaseNode = new DefaultAI(0); 
		}

	}
}
