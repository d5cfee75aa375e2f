/*
 * Defines the Warlock as a spawnable Medium Mobile made purely of constant overrides. Attributes
 * give its form colour, hazard level, death message and spawn name. The properties set base stats,
 * multipliers, cast chances and a detection rate that lean toward spellcasting. The constructor
 * attaches six abilities and two masteries, CreateAI installs DefaultAI(4), and
 * CreateWeaponTrailEmitter returns a slash emitter with blunt hit sparks.
 */
using System;
using MidBoss.Graphics;
using MidBoss.Entities.AI;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Masteries;

namespace MidBoss.Entities
{
	[FormColor(127, 30, 30)]
	[Hazard(Combat.HazardLevel.Warlock)]
	[DeathSource(Verb = "obliterated", Adjective = "evil")]
	[Spawnable("Warlock")]
	public class Warlock : Mobile
	{
		public override string GraphicsResource {
			get { return "warlock"; }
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
			// The OR-ed flags make it both Magical and Humanoid, but not Undead like the Ghost.
			get { return CreatureType.Magical | CreatureType.Humanoid; }
		}
		
		/// <summary>
		/// Violence 44 and Relentlessness 43 are the highest of these stats among the four
		/// creatures.
		/// </summary>
		public override int BaseViolence {
			get { return 44; }
		}
		
		public override int BaseCruelty {
			get { return 25; }
		}
		
		public override int BaseRelentlessness {
			get { return 43; }
		}
		
		public override int BaseAdamancy {
			get { return 26; }
		}
		
		public override double StrengthMultiplier
		{
			get { return 0.65; }
		}
		
		public override double PowerMultiplier
		{
			get { return 1.0; }
		}
		
		public override double FocusMultiplier
		{
			get { return 0.65; }
		}
		
		public override double ForceMultiplier
		{
			get { return 0.85; }
		}
		
		public override double ToughnessMultiplier
		{
			get { return 0.55; }
		}
		
		public override double ResistanceMultiplier
		{
			// Resistance and Spirit at 1.1 are its highest multipliers, and Toughness at 0.55 is
			// its lowest.
			get { return 1.1; }
		}
		
		public override double ConstitutionMultiplier
		{
			get { return 0.75; }
		}
		
		public override double EnduranceMultiplier
		{
			get { return 0.65; }
		}
		
		public override double SpiritMultiplier
		{
			get { return 1.1; }
		}
		
		/// <summary>
		/// A cast chance of 0.45 is the highest of the four creatures (Ghost 0.25, Minitaur 0.3,
		/// Mortipede 0.33).
		/// </summary>
		public override double CastChance {
			get { return 0.45; }
		}
		
		public override double DefensiveCastChance {
			get { return 0.50; }
		}
		
		public override double DetectionRate {
			get { return 0.85; }
		}
		
		/// <summary>
		/// Six abilities go through AddAbility, and the staff and earring masteries are added to
		/// the inherited masteries collection.
		/// </summary>
		public Warlock(long? id = null) : base(id)
		{
			AddAbility(new MagicMissile(this));
			AddAbility(new StaffMaster(this));
			AddAbility(new Miasma(this));
			AddAbility(new AccessoryMaster(this));
			AddAbility(new Fireball(this));
			AddAbility(new Arcane(this));
			masteries.Add(new StaffMastery());
			masteries.Add(new EarringMastery());
		}
		
		protected override void CreateAI ()
		{
			// It is the only creature here that passes 4 rather than 0 to DefaultAI.
			AI.BaseNode = new DefaultAI(4);
		}

		public override MidBoss.Graphics.IWeaponEmitter CreateWeaponTrailEmitter (IEntity source, IEntity target)
		{
			// Same emitter type as Ghost, but the third argument is true and the hit sparks are
			// blunt instead of bladed.
			return new SlashWeaponEmitter(source, target, true)
			{
				HitSparkType = HitSparkType.Blunt
			};
		}

	}
}
