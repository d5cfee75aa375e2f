/*
 * Defines an animated arsenal enemy: a flying enemy with weapon masteries, a weapon-rack loot
 * table and the WeaponMaster ability. Enchant reads World.Floor to size an Animated buff, so World
 * must be set first. Each weapon hit draws its trail style from a private Mersenne Twister seeded
 * with the entity's Seed. An entity with the same Seed therefore draws the same run of stab and
 * slash effects. Hazard follows the world's base hazard plus two once a world exists.
 */
namespace MidBoss.Entities
{
	using Abilities;
	using Galsavel.Framework.Random;
	using Graphics;
	using Galsavel.Framework;
	using Items;
	using Items.LootTables;
	using Masteries;
	using PC;
	using StatusEffects;
	using System;
	using System.Collections.Generic;

	[Spawnable("Animated arsenal")]
	[Hazard(3, Special = true)]
	[DeathSource(CustomFormat="got hacked into pieces by {1}!")]
	[FormColor(101, 116, 177, 255, true)]
	public class AnimatedArsenal : Mobile
	{
		/// <summary>
		/// Backing field for trailRandom; it stays null until the first trail is requested and is
		/// created from Seed then.
		/// </summary>
		private Random _trailRandom;
		
		public override string GraphicsResource
		{
			get
			{
				return "animatedarsenal";
			}
		}
		
		public override CreatureType Type
		{
			get
			{
				return CreatureType.Magical | CreatureType.Mechanical;
			}
		}
		
		public override int BaseViolence
		{
			get
			{
				return 10;
			}
		}
		
		public override int BaseCruelty
		{
			get
			{
				return 10;
			}
		}
		
		public override int BaseRelentlessness
		{
			get
			{
				return 10;
			}
		}
		
		public override int BaseAdamancy
		{
			get
			{
				return 10;
			}
		}
		
		public override double StrengthMultiplier
		{
			get
			{
				return 0.2;
			}
		}
		
		public override double PowerMultiplier
		{
			get
			{
				return 0.1;
			}
		}
		
		public override double FocusMultiplier
		{
			get
			{
				return 0.2;
			}
		}
		
		public override double ForceMultiplier
		{
			get
			{
				return 0.1;
			}
		}
		
		public override double ToughnessMultiplier
		{
			get
			{
				return 0.2;
			}
		}
		
		public override double ResistanceMultiplier
		{
			get
			{
				return 0.1;
			}
		}
		
		public override double ConstitutionMultiplier
		{
			get
			{
				return 0.1;
			}
		}
		
		public override double EnduranceMultiplier
		{
			get
			{
				return (0.1);
			}
		}
		
		public override double SpiritMultiplier
		{
			get
			{
				return (0.1);
			}
		}
		
		public override double CastChance
		{
			get
			{
				return 0.33;
			}
		}
		
		public override double DefensiveCastChance
		{
			get
			{
				return 0.5;
			}
		}
		
		public override double DetectionRate
		{
			get
			{
				return (1);
			}
		}
		
		public override bool Flies
		{
			get
			{
				return true;
			}
		}
		
		public override bool FreeFirstAbility
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// Same setup as the armor enemy, but with weapon and shield masteries and the weapon-rack
		/// table.
		/// </summary>
		public AnimatedArsenal(long? id = null) : base(id)
		{
			AddAbility(new WeaponMaster(this));
			
			//Weapons
			masteries.Add(new SwordMastery());
			masteries.Add(new TwoHandedSwordMastery());
			masteries.Add(new AxeMastery());
			masteries.Add(new TwoHandedAxeMastery());
			masteries.Add(new DaggerMastery());
			masteries.Add(new ShieldMastery());
			
			LootTable = new WeaponRackTable();
		}
		
		public void Enchant()
		{
			// With LevelAtFloor returning 10, stattot is ceil(10 * 0.75) = 8; the double literal
			// keeps the 3/4 from truncating to 0.
			var stattot = (int)Calc.Ceiling(Player.LevelAtFloor(World.Floor) * (3 / 4d));
			// Only floors 3 and above add a bonus, looked up three floors lower and offset by the
			// NG+ boost; on floor 2 the buff total equals stattot.
			var bonustot = World.Floor >= 3 ? (int)Calc.Ceiling(Player.LevelAtFloor(World.Floor + Engine.NGPlusBoost / 2 - 3) * (3 / 4d)) : 0;
			
			// Passes true where AnimatedArmor passes false; the total is computed the same way in
			// both.
			Buffs.Add(new Animated(stattot + bonustot, true, this));
		}
		
		protected override void CreateAI()
		{
			AI.BaseNode = new AI.DefaultAI(0);
		}
		
		protected override int GetHazard()
		{
			// A null World has no BaseHazard, so the base calculation is used instead.
			if (World == null) return base.GetHazard();
			
			return World.BaseHazard + 2;
		}
		
		public override IEnumerable<IItem> GenerateLoot(bool firstKill)
		{
			return Loot.Generate(GetRandom(this, false), LootTable, 1.0, Hazard, 1, 0.75, true, true);
		}
		
		public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			// Next(3) yields 0, 1 or 2, so one of three bladed trails is picked per hit. The
			// default label is shared with case 1, and any value outside that range would also get
			// the plain slash.
			switch (trailRandom.Next(3))
			{
				case 0:
					return new StabWeaponEmitter(source, target) { HitSparkType = HitSparkType.Bladed };
				case 1:
				default:
					return new SlashWeaponEmitter(source, target, false) { HitSparkType = HitSparkType.Bladed };
				case 2:
					// Same slash emitter as case 1 but with its flag set to true, giving a third
					// visual variant.
					return new SlashWeaponEmitter(source, target, true) { HitSparkType = HitSparkType.Bladed };
			}
		}
		
		private Random trailRandom
		{
			get
			{
				// Created lazily so Seed is read on first use rather than in the constructor.
				// Every later call reuses the same generator and continues its sequence.
				if (_trailRandom != null) return _trailRandom;
				
				_trailRandom = new MersenneTwister(Seed);
				return _trailRandom;
			}
		}
	}
}
