/*
 * Defines the Ghost as a spawnable Mobile whose behaviour comes entirely from fixed overrides.
 * Class attributes give its form colour, death message, hazard level and spawn name. The property
 * overrides return constant base stats, stat multipliers, cast chances and a detection rate. The
 * constructor attaches five abilities and two masteries. CreateAI installs a DefaultAI base node,
 * and CreateWeaponTrailEmitter supplies a slash effect with bladed sparks for its attacks.
 */
using System;
using MidBoss.Graphics;
using MidBoss.Entities.AI;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Masteries;

namespace MidBoss.Entities
{	
	[FormColor(0, 112, 132)]
	[DeathSource(Verb = "stabbed through the heart", Adjective = "hungry")]
	[Hazard(Combat.HazardLevel.Ghost)]
	[Spawnable("Ghost")]
	public class Ghost : Mobile
	{
		public override string GraphicsResource {
			get { return "ghost"; }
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
			// The flags are OR-ed together, so the Ghost carries all three creature types at once,
			// and a test for any one of them matches.
			get { return CreatureType.Undead | CreatureType.Magical | CreatureType.Humanoid; }
		}

		public override int BaseViolence {
			get { return 29; }
		}
		
		public override int BaseCruelty {
			get { return 24; }
		}
		
		public override int BaseRelentlessness {
			get { return 24; }
		}
		
		public override int BaseAdamancy {
			get { return 26; }
		}
		
		/// <summary>
		/// Strength at 1.0 is the highest of this creature's nine multipliers, and Power at 0.55 is
		/// the lowest.
		/// </summary>
		public override double StrengthMultiplier
		{
			get { return 1.0; }
		}
		
		public override double PowerMultiplier
		{
			get { return 0.55; }
		}
		
		public override double FocusMultiplier
		{
			get { return 0.75; }
		}
		
		public override double ForceMultiplier
		{
			get { return 0.7; }
		}
		
		public override double ToughnessMultiplier
		{
			get { return 0.9; }
		}
		
		public override double ResistanceMultiplier
		{
			get { return 0.65; }
		}
		
		public override double ConstitutionMultiplier
		{
			get { return 0.75; }
		}
		
		public override double EnduranceMultiplier
		{
			get { return 0.9; }
		}
		
		public override double SpiritMultiplier
		{
			get { return 0.65; }
		}
		
		public override double CastChance {
			get { return 0.25; }
		}
		
		public override double DefensiveCastChance {
			get { return 0.25; }
		}
		
		public override double DetectionRate {
			get { return 0.70; }
		}
		
		/// <summary>
		/// The optional id goes straight to Mobile. Abilities are registered through AddAbility,
		/// while the two masteries are added directly to the inherited masteries collection.
		/// </summary>
		public Ghost(long? id = null) : base(id)
		{
			AddAbility(new ArmorMaster(this));
			AddAbility(new HeartStrike(this));
			AddAbility(new WeaponMaster(this));
			AddAbility(new Ethereal(this));
			AddAbility(new Swordplay(this));
			masteries.Add(new SwordMastery());
			masteries.Add(new PlateArmorMastery());
		}

		protected override void CreateAI ()
		{
			// Replaces the AI's base node. Ghost, Minitaur and Mortipede all pass 0 here, while
			// Warlock passes 4.
			AI.BaseNode = new DefaultAI(0);
		}

		public override MidBoss.Graphics.IWeaponEmitter CreateWeaponTrailEmitter (IEntity source, IEntity target)
		{
			// Each call builds a new emitter and uses an object initializer to set bladed hit
			// sparks. Warlock uses the same emitter type but passes true as the third argument and
			// sets blunt sparks.
			return new SlashWeaponEmitter(source, target, false)
			{
				HitSparkType = HitSparkType.Bladed
			};
		}
		
	}
}
