/*
 * Defines an animated armor enemy: fixed stat multipliers, armor masteries, an armor-stand loot
 * table and a bladed slash hit effect. The constructor gives it the ArmorMaster ability, and the
 * default AI picks its actions. Enchant must be called after World is assigned, because it reads
 * World.Floor to size the Animated buff. Until then GetHazard falls back to the base hazard;
 * afterwards it returns the world's base hazard plus two.
 */
namespace MidBoss.Entities
{
	using Abilities;
	using Graphics;
	using Galsavel.Framework;
	using Items;
	using Items.LootTables;
	using Masteries;
	using PC;
	using StatusEffects;
	using System.Collections.Generic;

	[Spawnable("Animated armor")]
	[Hazard(3, Special = true)]
	[DeathSource(CustomFormat="got disassembled by {1}!", Adjective="set of")]
	[FormColor(126, 126, 126, 255, true)]
	public class AnimatedArmor : Mobile
	{
		public override string GraphicsResource
		{
			get
			{
				return "animatedarmor";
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
		
		public override bool FreeFirstAbility
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// The id is passed straight to the base Mobile, so a null id is handled there; masteries
		/// and the loot table are fixed at construction, before any world is attached.
		/// </summary>
		public AnimatedArmor(long? id = null) : base(id)
		{
			AddAbility(new ArmorMaster(this));
			
			//Armor
			masteries.Add(new PlateArmorMastery());
			masteries.Add(new LeatherArmorMastery());
			masteries.Add(new ClothArmorMastery());
			masteries.Add(new HeavyBootsMastery());
			masteries.Add(new LightBootsMastery());
			
			LootTable = new ArmorStandTable();
		}
		
		public void Enchant()
		{
			// The d suffix makes 3/4d a double, so the product is not truncated to zero by integer
			// division; for example LevelAtFloor returning 10 gives ceil(7.5) = 8.
			var stattot = (int)Calc.Ceiling(Player.LevelAtFloor(World.Floor) * (3 / 4d));
			// The bonus applies only from floor 3 upward, using a level looked up three floors
			// lower and shifted by the NG+ boost; on floors 1 and 2 it is 0, so the buff is
			// stattot alone.
			var bonustot = World.Floor >= 3 ? (int)Calc.Ceiling(Player.LevelAtFloor(World.Floor + Engine.NGPlusBoost / 2 - 3) * (3 / 4d)) : 0;
			
			// The false argument is where this class differs from AnimatedArsenal, which passes
			// true with the same total.
			Buffs.Add(new Animated(stattot + bonustot, false, this));
		}
		
		protected override void CreateAI()
		{
			AI.BaseNode = new AI.DefaultAI(0);
		}
		
		protected override int GetHazard()
		{
			// Without a world there is no BaseHazard to read, so the attribute-based default is
			// used.
			if (World == null) return base.GetHazard();
			
			return World.BaseHazard + 2;
		}
		
		public override IEnumerable<IItem> GenerateLoot(bool firstKill)
		{
			// Loot comes from the armor-stand table set in the constructor and is scaled by the
			// current Hazard, so a higher floor hazard feeds into the drop.
			return Loot.Generate(GetRandom(this, false), LootTable, 1.0, Hazard, 1, 0.75, true, true);
		}
		
		public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			return new SlashWeaponEmitter(source, target, false){HitSparkType=HitSparkType.Bladed};
		}
	}
}
