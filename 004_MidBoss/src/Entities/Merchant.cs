/*
 * The neutral cat merchant, holding a 124-slot shop inventory and a 4-slot buyback inventory.
 * GenerateInventory fills the shop from the world seed with chest, mob, tome and potion loot,
 * sorted by item category, rarity and hazard. Noatun raises its core stats by floor level, grants
 * a buff averaging its stock's positive attribute bonuses, then adds the abilities its stocked
 * gear grants. Loading from XML also reruns AddItemAbilities. Damage from the player sets a
 * player-wide aggro flag that changes Scan, and death drops loot drawn from both inventories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.AI;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xml;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;
using MidBoss.Items.LootTables;
using MidBoss.Items;
using MidBoss.PC;
using Microsoft.Xna.Framework;
using MidBoss.Entities.Special;

namespace MidBoss.Entities
{
	[FormColor(186, 115, 39)]
	[Spawnable("Merchant")]
	[Hazard(10, Special = true)]
	[DeathSource(CustomFormat = "had a claws encounter with the cat merchant!")]
	public class Merchant : Mobile, IMonsterInventory
	{
		public override string GraphicsResource
		{
			get
			{
				return "merchant";
			}
		}

		public override CreatureType Type
		{
			get
			{
				return CreatureType.Magical | CreatureType.Beast | CreatureType.Humanoid;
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
				return 0.65;
			}
		}

		public override double PowerMultiplier
		{
			get
			{
				return 0.65;
			}
		}

		public override double FocusMultiplier
		{
			get
			{
				return 0.65;
			}
		}

		public override double ForceMultiplier
		{
			get
			{
				return 0.65;
			}
		}

		public override double ToughnessMultiplier
		{
			get
			{
				return 0.65;
			}
		}

		public override double ResistanceMultiplier
		{
			get
			{
				return 0.65;
			}
		}

		public override double ConstitutionMultiplier
		{
			get
			{
				return 0.65;
			}
		}

		public override double EnduranceMultiplier
		{
			get
			{
				return 0.65;
			}
		}

		public override double SpiritMultiplier
		{
			get
			{
				return 0.65;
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
				return 0.50;
			}
		}

		public override double DetectionRate
		{
			get
			{
				return 2; // twice as far
			}
		}

		public override bool BaseLocked
		{
			get
			{
				return true;
			}
		}

		public override string LockMessage
		{
			get
			{
				return "An alien presence resists you.";
			}
		}

		public override bool FreeFirstAbility
		{
			get
			{
				return false;
			}
		}
		
		public double ItemUseChance
		{
			get
			{
				return -1; // Cats don't use items
			}
		}

		public double PotionUseChance
		{
			get
			{
				return 0.50;
			}
		}

		/// <summary>
		/// Shop stock, filled by GenerateInventory and replaced with a freshly parsed inventory
		/// when loaded from XML.
		/// </summary>
		private PC.Inventory inventory;

		/// <summary>
		/// Buyback slots, four in all; saved and loaded with the stock and included in the death
		/// loot.
		/// </summary>
		private PC.Inventory buyback;

		/// <summary>
		/// The capacities set here are reused by LoadFromXml, which sizes the rebuilt inventories
		/// from inventory.Length and buyback.Length.
		/// </summary>
		public Merchant(long? id = null)
			: base(id)
		{
			AddAbility(new Abilities.Mimisbrunnr(this));

			inventory = new PC.Inventory(124);
			buyback = new PC.Inventory(4);
		}

		public override void Control()
		{
			base.Control();
			
			// Then, ensure all abilities are back (incase you transformed)
			Abilities.Clear();
			AddAbility(new Abilities.Mimisbrunnr(this));
		}

		/// <summary>
		/// Ranks items for the shop sort, lower first: hand-held gear 0, armor and boots 1, other
		/// equippables 2, potions 10, tomes 11, anything else 100. The equippable test runs first,
		/// so an equippable potion or tome would rank by its slot.
		/// </summary>
		private int EquipmentOrderer(IItem item)
		{
			if (item is IEquippable)
			{
				if (((IEquippable)item).EquipmentSlot == EquipmentSlot.EitherHand ||
				    ((IEquippable)item).EquipmentSlot == EquipmentSlot.MainHand ||
				    ((IEquippable)item).EquipmentSlot == EquipmentSlot.OffHand ||
				    ((IEquippable)item).EquipmentSlot == EquipmentSlot.TwoHanded)
					return 0;
				else if (((IEquippable)item).EquipmentSlot == EquipmentSlot.Armor ||
				         ((IEquippable)item).EquipmentSlot == EquipmentSlot.Boots)
					return 1;

				return 2;
			}
			else if (item is Items.Potions.BasePotion)
			{
				return 10;
			}
			else if (item is Items.Tomes.Tome)
			{
				return 11;
			}
			else
			{
				return 100;
			}
		}

		public void Noatun()
		{
			// Three quarters of the player's levels above 1 at this floor, rounded: a level of 5
			// gives (5 - 1) * 3 / 4 = 3 added to each of the four base stats.
			var boost = Calc.Round((Player.LevelAtFloor(World.Floor) - 1) * 3.0 / 4);

			Violence.BaseValue += boost;
			Cruelty.BaseValue += boost;
			Adamancy.BaseValue += boost;
			Relentlessness.BaseValue += boost;

			Dictionary<string, int> bonuses = new Dictionary<string, int>();
			Dictionary<string, int> bonusCount = new Dictionary<string, int>();

			// Only positive attribute bonuses on equippable stock are gathered, keyed by the
			// target attribute's name.
			foreach (var item in Inventory)
			{
				if (item is IEquippable)
				{
					foreach (var bonus in ((IEquippable)item).Bonuses)
					{
						if (bonus is EquipmentAttributeBonus && ((EquipmentAttributeBonus)bonus).Modifier.BaseValue > 0)
						{
							var attrMod    = ((EquipmentAttributeBonus)bonus);
							var attrTarget = Attributes.Where(a => a.Name == attrMod.Target).FirstOrDefault();

							double infac = 1;

							// Core attributes count double, except min and max melee and magic
							// damage, which count half. Targets outside the core set, or not found
							// at all, keep a factor of 1.
							if (CoreAttributes.Contains(attrTarget))
								infac = attrTarget != MaxMagicDamage && attrTarget != MaxMeleeDamage
						            && attrTarget != MinMagicDamage && attrTarget != MinMeleeDamage
										? 2 : 0.5;

							// Each bonus is scaled and rounded before being summed, and bonusCount
							// records how many fed each key so the next loop can average them.
							if (bonuses.ContainsKey(attrMod.Target))
							{
								bonuses[attrMod.Target] += Calc.Round(attrMod.Modifier.BaseValue * infac);
								bonusCount[attrMod.Target]++; // intentional
							}
							else
							{
								bonuses[attrMod.Target]    = Calc.Round(attrMod.Modifier.BaseValue * infac);
								bonusCount[attrMod.Target] = 1;
							}
						}
					}
				}
			}

			// Average out the values

			foreach (var bonus in bonuses.SafeEnumerate())
			{
				// Sum divided by count, rounded: two bonuses summing to 10 on one attribute give
				// round(10 / 2) = 5.
				bonuses[bonus.Key] = Calc.Round(((double)bonus.Value) / bonusCount[bonus.Key]);
			}

			// The averaged map becomes a single Noatun buff on this mobile, and the abilities of
			// stocked items are added after it.
			Buffs.Add(new Noatun(bonuses, this));

			AddItemAbilities();
		}

		public void AddItemAbilities()
		{
			foreach (var item in Inventory)
			{
				if (item is IEquippable)
				{
					foreach (var bonus in ((IEquippable)item).Bonuses)
					{
						if (bonus is EquipmentAbilityBonus)
						{
							var ebonus = (EquipmentAbilityBonus)bonus; 

							// Each ability bonus on each equippable in stock creates its ability
							// by name; this runs at the end of Noatun and after loading from XML.
							AddAbility(Ability.CreateAbility(ebonus.AbilityName, null));
						}
					}
				}
			}
		}

		public void GenerateInventory()
		{
			// All draws derive from the world seed, so the same seed yields the same stock. Each
			// draw gets its own MersenneTwister seeded from this master generator. Its hazard is
			// World.BaseHazard plus rand.Next(4).
			var rand = new MersenneTwister(World.Seed);

			var lootList = new List<IItem>();

			// Gold, Silver, Copper Chest determination
			// We dont want the merchant huge loot
			// but at the same time, we dont want it to suck either

			GoldChestFixedTable    goldFixed  = new GoldChestFixedTable();
			GoldChestRandomTable   goldRandom = new GoldChestRandomTable();

			// Four fixed and four random draws per chest tier; with the silver and copper loops
			// that makes 24 chest draws.
			for (int i = 0; i < 4; i++)
			{
				lootList.Add(Loot.Generate(new MersenneTwister(rand.Next()), goldFixed, 1, (World.BaseHazard) + (rand.Next(4))));
				lootList.Add(Loot.Generate(new MersenneTwister(rand.Next()), goldRandom, 1, (World.BaseHazard) + (rand.Next(4))));
			}

			SilverChestFixedTable silverFixed  = new SilverChestFixedTable();
			SilverChestRandomTable silverRandom = new SilverChestRandomTable();

			for (int i = 0; i < 4; i++)
			{
				lootList.Add(Loot.Generate(new MersenneTwister(rand.Next()), silverFixed, 1, (World.BaseHazard) + (rand.Next(4))));
				lootList.Add(Loot.Generate(new MersenneTwister(rand.Next()), silverRandom, 1, (World.BaseHazard) + (rand.Next(4))));
			}

			CopperChestFixedTable copperFixed  = new CopperChestFixedTable();
			CopperChestRandomTable copperRandom = new CopperChestRandomTable();

			for (int i = 0; i < 4; i++)
			{
				lootList.Add(Loot.Generate(new MersenneTwister(rand.Next()), copperFixed, 1, (World.BaseHazard) + (rand.Next(4))));
				lootList.Add(Loot.Generate(new MersenneTwister(rand.Next()), copperRandom, 1, (World.BaseHazard) + (rand.Next(4))));
			}

			MobLoot mobLoot    = new MobLoot();

			// Mob loot adds twice the base hazard in draws: a base hazard of 3 gives 6 draws.
			for (int i = 0; i < World.BaseHazard * 2; i++)
			{
				lootList.Add(Loot.Generate(new MersenneTwister(rand.Next()), mobLoot, 1, (World.BaseHazard) + (rand.Next(4))));
			}

			// Tomes are topped up to at least eight: if earlier draws yielded 3 tomes, 5 more
			// tome-table draws follow; at 8 or more, none.
			int tomesNeed = lootList.Where(i => i is Items.Tomes.Tome).Count();

			TomeTable tomeTable = new TomeTable();

			for (; tomesNeed < 8; tomesNeed++)
			{
				lootList.Add(Loot.Generate(new MersenneTwister(rand.Next()), tomeTable, 1, (World.BaseHazard) + (rand.Next(4))));
			}

			// Potions are counted after the tome top-up and filled to at least eight the same way.
			int potionsNeed = lootList.Where(i => i is Items.Potions.BasePotion).Count();

			PotionTable potionTable = new PotionTable();

			for (; potionsNeed < 8; potionsNeed++)
			{
				lootList.Add(Loot.Generate(new MersenneTwister(rand.Next()), potionTable, 1, (World.BaseHazard) + (rand.Next(4))));
			}

			// Now, lets organize the list in a proper order
			
			var typeSorted = lootList.OrderBy(i => EquipmentOrderer(i))
									 .ThenBy(i => i.RarityCategory)
									 .ThenBy(i => i.Hazard);

			// Ordered by EquipmentOrderer rank, then rarity category, then hazard.
			var sortedList = typeSorted.ToList();

			foreach (var item in sortedList)
			{
				// Items go in sorted order until the 124 slots fill, so items late in the order
				// are the ones left out; exact types in DontSellList are skipped.
				if (!inventory.IsFull && !DontSellList.Contains(item.GetType()))
					inventory.Add(item);
			}
		}

		public override void Scan()
		{
			// Before the player angers her, and always on floor 13, targeting is left to the base
			// scan.
			if (!IsAggroToPlayer || (World != null && World.Floor == 13))
			{
				base.Scan();
				return;
			}

			// Aggro to player
			if (Target == null && Engine.Player.Mobile != null && this != Engine.Player.Mobile
				&& HasLineOfSight(Engine.Player.Mobile.X, Engine.Player.Mobile.Y))
			{
				// Once aggro, she picks the player whenever she has no target and has line of
				// sight, unless she is the player's own mobile.
				AggroTarget(Engine.Player.Mobile);
			}
		}

		protected override void CreateAI()
		{
			AI.BaseNode = new Entities.AI.DefaultAI();
		}

		public override void TakeDamage(int dam, bool critical, bool isProc, Combat.DamageType dmgType, Vector2 dmgDirection, IMobile source, IEnumerable<IEntity> allSources = null, bool canCancelDeath = true)
		{
			// A hit counts as the player's when the direct source is the player or the player's
			// mobile is among allSources.
			if ((source != null && source.IsPlayer) || (allSources != null && allSources.Contains(Engine.Player.Mobile)))
			{
				// Piss her off.
				if (!IsPlayer)
				{
					// The flag is stored on the player, so the static IsAggroToPlayer sees it for
					// every merchant; it is not set while this merchant is the player's form.
					Engine.Player.Flags.Add(GameFlags.MerchantAggro);
					Engine.TotalsStats.SetMerchantAggro(true);
				}
			}

			// The flag is set before the damage is applied, so it is recorded even when this hit
			// kills her.
			base.TakeDamage(dam, critical, isProc, dmgType, dmgDirection, source, allSources, canCancelDeath);
		}

		public override AggressionType BaseAggression
		{
			get
			{
				return AggressionType.Neutral;
			}
		}
		
		public override double MeanderChance
		{
			get
			{
				// She only wanders while she has a target; with none she stays in place.
				if (Target != null)
					return base.MeanderChance;

				return 0.0;
			}
		}

		public override IEnumerable<Items.IItem> GenerateLoot(bool firstKill)
		{
			// Being a HashSet, the collection keeps a single entry if both fields reference the
			// same Inventory.
			var inventories =
				new HashSet<PC.Inventory>
				{
					inventory,
					buyback
				};

			return Loot.Generate(new MersenneTwister(World.Seed), inventories.Where(i => i != null), 1.5, -1, 0.90);
		}

		protected override void SaveToXml(System.Xml.Linq.XElement xml)
		{
			// Saved under the element names that LoadFromXml looks up.
			xml.Add(inventory.ToXml("inventory"));
			xml.Add(buyback.ToXml("buyback"));

			base.SaveToXml(xml);
		}

		protected override void LoadFromXml(System.Xml.Linq.XElement xml)
		{
			var _inv = xml.ElementByName("inventory");
			// A missing element keeps the constructor-built inventory; a present one is parsed
			// into a new inventory of the same capacity.
			if (_inv != null)
				inventory = (Inventory)new Inventory(inventory.Length).FromXml(_inv);

			var _bb = xml.ElementByName("buyback");
			if (_bb != null)
				buyback = (Inventory)new Inventory(buyback.Length).FromXml(_bb);

			base.LoadFromXml(xml);

			// Run after the base load so abilities granted by stocked items are restored.
			AddItemAbilities();
		}

		public Inventory Inventory
		{
			get
			{
				return inventory;
			}
		}

		public Inventory Buyback
		{
			get
			{
				return buyback;
			}
		}

		public bool CanUseItems
		{
			get
			{
				return true;
			}
		}

		// So that music stops in the cat level!
		public bool PlayMusic
		{
			get
			{
				return World == null || World.Floor != 13;
			}
		}

		public static bool IsAggroToPlayer
		{
			get
			{
				return Engine.Player.Flags.Contains(GameFlags.MerchantAggro);
			}
		}

		/// <summary>
		/// Types GenerateInventory never stocks; matching uses the item's exact type, so subclasses
		/// of these are not excluded.
		/// </summary>
		public static List<Type> DontSellList = new List<Type>()
		{
			typeof(Items.Scrolls.IdentificationScroll),
			typeof(Items.HolyWater)
		};
	}
}
