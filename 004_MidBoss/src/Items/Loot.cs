/*
 * Turns kills and containers into rewards: currency drops, placing items on a level, random items
 * from loot tables or existing inventories, and a text report of a level's loot. RollCurrency
 * decides whether currency drops and how much, then hands the amount to DropCurrency, which plays
 * the ball effect, credits the player, updates stats and logs. The multi-item Generate overloads
 * keep rolling, multiplying the chance by a scalar after each roll, and every rolled type goes
 * through GenerateItem. State is shared through Engine.Player, Engine.NGPlusBoost and the Tutorial
 * flags.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Random;
using MidBoss.Entities;
using MidBoss.Environments;
using MidBoss.GUI;
using MidBoss.Graphics;
using MidBoss.Items.Equipment;
using MidBoss.Items.Potions;
using MidBoss.Items.Scrolls;
using MidBoss.Items.Tomes;
using MidBoss.PC;

namespace MidBoss.Items
{
	public static class Loot
	{
		#region Constants

		/// <summary>
		/// Scalar applied to the chance after each roll in the multi-item Generate overloads; from
		/// 0.8 the rolls use 0.8, 0.6, 0.45 and so on.
		/// </summary>
		public const double DefaultDropChanceScalar = 0.75;
		/// <summary>
		/// Chance of RollCurrency's single gating roll, so about 15% of calls drop any currency.
		/// </summary>
		public const double DefaultCurrencyDropChance = 0.15;
		/// <summary>
		/// Starting chance of the first doubling in RollCurrency's lucky loop.
		/// </summary>
		public const double DefaultLuckyDropChance = 0.2;

		#endregion

		#region Drop Methods

		/// <summary>
		/// Returns value unchanged, so callers get the amount even when it is zero or negative, in
		/// which case nothing is shown, credited or logged.
		/// </summary>
		public static int DropCurrency(IEntity entity, int value, int luckyMultiplier = 1)
		{
			if (value > 0)
			{
				// Ball count is capped by 15 per multiplier and by the value: 40 with multiplier 2
				// gives min(30, 40) = 30 balls, while 3 gives 3 balls.
				BallEmitter emitter = new BallEmitter(entity) { BallCount = Math.Min(15 * luckyMultiplier, value) };
				emitter.Start();

				// The emitter and log still run without a player; only crediting and stats need
				// Player and Stats.
				if (Engine.Player != null)
				{
					Engine.Player.Currency += value;

					if (Engine.Player.Stats != null)
					{
						// Receives the balance after this drop has been added.
						Engine.Player.Stats.SetMaxYarnBalls(Engine.Player.Currency);
						Engine.Player.Stats.IncrementTotalYarnBalls(value);
					}
				}
					
				// The plural "s" is added only when value is above 1.
				GameLog.Write(Engine.Colors.BeneficialLog, "{0} dropped {1} ball{2} of yarn.", Entity.FormatName(entity), value.ToStringInvariant(), value > 1 ? "s" : "");
			}

			return value;
		}

		public static int RollCurrency(IEntity entity, int min, int max, double dropChance = Loot.DefaultCurrencyDropChance, double bigDropChance = Loot.DefaultLuckyDropChance)
		{
			if (Engine.NGPlusBoost > 0)
			{
				// Integer division: a boost of 5 raises min by 2 and max by 5.
				min += Engine.NGPlusBoost / 2;
				max += Engine.NGPlusBoost;
			}

			Random rand = Entity.GetRandom(entity);

			// A failed gating roll returns 0 without calling DropCurrency.
			if (rand.NextDouble() < dropChance)
			{
				int currencyMultiplier = 1;
				bool luckyDrop = false;

				// Each pass doubles the multiplier and cuts the chance to 67% of itself: 0.2,
				// 0.134, 0.0898. Math.Min clamps chances above 1, so those passes always succeed
				// until the chance falls below 1, as in 1.5, 1.005, 0.673.
				while (rand.NextDouble() < Math.Min(1, bigDropChance))
				{
					currencyMultiplier *= 2;
					bigDropChance *= .67;
					luckyDrop = true;
				}

				// Next's upper bound is exclusive, hence max + 1. When max < min, max is used as
				// is. With 3..6 rolling 5 and two lucky passes, 5 * 4 = 20 is dropped, with
				// multiplier 4 for the ball cap.
				int amount = DropCurrency(entity, (max >= min ? rand.Next(min, max + 1) : max) * currencyMultiplier, currencyMultiplier);
				// The lucky message and stats appear only when something actually dropped.
				if (luckyDrop && amount > 0)
				{
					if (Engine.Player != null && Engine.Player.Stats != null)
					{
						Engine.Player.Stats.IncrementLuckyDrops(1);
						Engine.Player.Stats.SetLuckyMultiplier(currencyMultiplier);
					}
					
					GameLog.Write(Engine.Colors.BeneficialLog, "Lucky drop! x" + currencyMultiplier + " multiplier!");
				}

				return amount;
			}

			return 0;
		}

		/// <summary>
		/// LootDropped is set last, so FirstDropRareLoot is set only when the first dropped item is
		/// above Common.
		/// </summary>
		static void SetLootTutorial(IItem item)
		{
			if (item.RarityCategory > ItemRarity.Common)
			{
				Tutorial.RareLoot = true;

				if (!Tutorial.LootDropped)
					Tutorial.FirstDropRareLoot = true;
			}
			
			Tutorial.LootDropped = true;
		}

		/// <summary>
		/// Places an already generated item on the level at x, y before running the drop animation,
		/// then records tutorial flags and player stats.
		/// </summary>
		public static void Drop(IItem item, Level level, int x, int y, bool animate = true)
		{
			Spawner.AddEntityToLevel(item, level, x, y);
			
			Item.DropItem(item, animate);

			SetLootTutorial(item);
			
			if (Engine.Player != null && Engine.Player.Stats != null)
			{
				Engine.Player.Stats.IncrementItemsDropped(1);
				Engine.Player.Stats.IncrementDroppedItemRarity(item.RarityCategory, 1);
				Engine.Player.Stats.IncrementDroppedItemCategory(item.StatsCategory, 1);
				// Only equippables that report unidentified are counted as unidentified drops.
				if (item is IEquippable && ((IEquippable)item).IsUnidentified(false))
				{
					Engine.Player.Stats.IncrementUnidentifiedItemsDropped(1);
				}
			}
		}

		#endregion

		#region Loot Generation

		public static IItem Generate(Random random, LootTable table, double chance, int hazard, bool unidentified = true, bool cursed = true)
		{
			Type lootType = table.Roll(random, chance);
			
			// Null means the table roll produced no type.
			if (lootType == null) return null;
			
			IItem item = GenerateItem(random, lootType, hazard, unidentified, cursed);

			return item;
		}

		[Obsolete]
		public static IEnumerable<IItem> Generate(long id, LootTable table, double chance, int hazard, int maxItems, double chanceScalar = DefaultDropChanceScalar, bool unidentified = true, bool cursed = true)
		{
			// Builds a Mersenne Twister seeded from Engine.Seed and id, then defers to the Random
			// overload.
			return Generate(new MersenneTwister(SeedGenerator.GetSeed(Engine.Seed, id)), table, chance, hazard, maxItems, chanceScalar, unidentified, cursed);
		}

		/// <summary>
		/// Iterator, so nothing is rolled until it is enumerated, and each enumeration rolls again
		/// on the same Random.
		/// </summary>
		public static IEnumerable<IItem> Generate(Random random, LootTable table, double chance, int hazard, int maxItems, double chanceScalar = DefaultDropChanceScalar, bool unidentified = true, bool cursed = true)
		{
			int itemCount = 0;
			Type lootType; 
			// Roll runs before the cap check, so when maxItems is reached one more roll still
			// draws from random. A negative maxItems means no cap, and the loop ends at the first
			// null roll.
			while ((lootType = table.Roll(random, chance)) != null && (itemCount < maxItems || maxItems < 0))
			{
				IItem item = GenerateItem(random, lootType, hazard, unidentified, cursed);

				// Null items are skipped but still count toward maxItems and still shrink the
				// chance.
				if (item != null) 
					yield return item;
					
				chance *= chanceScalar;
				itemCount++;
			}
		}

		public static IItem GenerateItem(Random random, Type lootType, int hazard, bool unidentified = true, bool cursed = true)
		{
			// Applied here as well, so callers pass the base hazard.
			hazard += Engine.NGPlusBoost;

			IItem itemTemp;
			SpawnableAttribute spawnAttr;
			// Types marked Spawnable are created by name through the spawner. Any other type must
			// implement ILoot and have a parameterless constructor, and that instance builds the
			// item.
			if ((spawnAttr = (SpawnableAttribute)lootType.GetCustomAttribute(typeof(SpawnableAttribute))) != null)
			{
				// Drawn before spawning so that each spawnable item takes exactly one number from
				// random.
				int seed = random.Next();

				itemTemp = Spawner.SpawnEntity(spawnAttr.Name) as IItem;
				// Needs to be set prior to generating stats
				itemTemp.Seed = seed;

				IEquippable itemEquippable;
				// A nonzero preset hazard on the spawned equippable is kept.
				if ((itemEquippable = itemTemp as IEquippable) != null && itemEquippable.Hazard == 0)
					itemEquippable.Hazard = hazard;
			}
			else
			{
				itemTemp = ((ILoot)Activator.CreateInstance(lootType)).CreateItem(random, hazard, unidentified, cursed);
			}

			IBonusGenerator itemBonus;
			// Runs on both paths after hazard and seed are set; bonuses are generated first and
			// then collapsed.
			if ((itemBonus = itemTemp as IBonusGenerator) != null)
			{
				itemBonus.GenerateBonuses(hazard, unidentified, cursed);
				itemBonus.CollapseBonuses();
			}

			return itemTemp;
		}

		[Obsolete]
		public static IEnumerable<IItem> Generate(long id, Inventory inventory, double chance, int maxItems, double chanceScalar = DefaultDropChanceScalar)
		{
			// Wraps the single inventory as a one-element sequence.
			return Generate(new MersenneTwister(SeedGenerator.GetSeed(Engine.Seed, id)), Enumerable.Repeat(inventory, 1), chance, maxItems, chanceScalar);
		}

		public static IEnumerable<IItem> Generate(Random random, Inventory inventory, double chance, int maxItems, double chanceScalar = DefaultDropChanceScalar)
		{
			// Same wrapping as above, using the supplied Random.
			return Generate(random, Enumerable.Repeat(inventory, 1), chance, maxItems, chanceScalar);
		}

		[Obsolete]
		public static IEnumerable<IItem> Generate(long id, IEnumerable<Inventory> inventories, double chance, int maxItems, double chanceScalar = DefaultDropChanceScalar)
		{
			// Seeds a Mersenne Twister from Engine.Seed and id, as the other id overloads do.
			return Generate(new MersenneTwister(SeedGenerator.GetSeed(Engine.Seed, id)), inventories, chance, maxItems, chanceScalar);
		}

		/// <summary>
		/// Picks from the existing items without replacement. The HashSet drops nulls and any item
		/// shared by several inventories, so no item is yielded twice.
		/// </summary>
		public static IEnumerable<IItem> Generate(Random random, IEnumerable<Inventory> inventories, double chance, int maxItems, double chanceScalar = DefaultDropChanceScalar)
		{
			HashSet<IItem> possibleItems = new HashSet<IItem>();
			foreach (Inventory inventory in inventories)
			{
				foreach (IItem item in inventory)
				{
					if (item != null)
						possibleItems.Add(item);
				}
			}

			int itemCount = 0;
			// The chance roll comes first, so a double is drawn even when the pool is empty or the
			// cap is reached. From 0.9 with scalar 0.75 the rolls use 0.9, 0.675, 0.506.
			while (random.NextDouble() < chance && (itemCount < maxItems || maxItems < 0) && possibleItems.Count > 0)
			{
				int index = random.Next(possibleItems.Count);
				// The index counts through the set's enumeration order, and the pick is removed
				// before it is yielded.
				IItem item = possibleItems.ElementAt(index);
				possibleItems.Remove(item);

				yield return item;

				chance *= chanceScalar;
				itemCount++;
			}
		}

		#endregion

		#region Debugging

		/// <summary>
		/// Generates loot on the given level and writes it to a new file.
		/// </summary>
		/// <param name="level">The level on which to generate loot.</param>
		/// <param name="file">The full path to the file to write to.</param>
		public static void DebugLoot(Level level, string file)
		{
			// FileMode.Create replaces any existing file, and the writer is disposed before the
			// stream.
			using (FileStream fs = new FileStream(file, FileMode.Create))
			{
				using (StreamWriter writer = new StreamWriter(fs))
				{
					DebugLoot(level, writer);
				}
			}
		}

		/// <summary>
		/// Generates loot on the given level and writes it to the specified stream.
		/// </summary>
		/// <param name="level">The level on which to generate loot.</param>
		/// <param name="writer">The stream to write to.</param>
		public static void DebugLoot(Level level, StreamWriter writer)
		{
			// Parallel lists: sources[i] describes where items[i] came from, and they are paired
			// by index further down.
			List<IItem> items = new List<IItem>();
			List<string> sources = new List<string>();

			bool chest = false;

			// All flags are local and true, so every section prints. Setting one to false hides
			// both its summary lines and its listing lines.
			bool displayCommon = true;
			bool displayUncommon = true;
			bool displayRare = true;
			bool displayEpic = true;
			bool displayLegendary = true;
			bool displayUnique = true;
			bool byCategory = true;

			foreach (IEntity entity in level.Entities.Values)
			{
				Merchant merchant;
				if ((merchant = entity as Merchant) != null)
				{
					foreach (IItem item in merchant.Inventory)
					{
						if (item != null)
						{
							items.Add(item);
							int price;
							try
							{
								// If pricing throws, the item is listed with price -1 instead.
								price = Item.ScaleCost(item, false, 1);
							}
							catch
							{
								price = -1;
							}
							sources.Add(merchant.DisplayName + " (" + price + ")");
						}
					}

					// Merchants skip the lootable and chest checks.
					continue;
				}

				ILootable loot;
				if ((loot = entity as ILootable) != null)
				{
					// The loot listed is whatever GenerateLoot produces at the time of this call.
					foreach (IItem item in loot.GenerateLoot())
					{
						items.Add(item);
						sources.Add(entity.DisplayName);
					}
				}

				// Only affects the header text.
				if (entity is GoldChest)
					chest = true;
			}

			// These queries are lazy and are evaluated again on every Count call.
			IEnumerable<IItem> unique = items.Where(i => i.RarityCategory == ItemRarity.Unique);
			IEnumerable<IItem> legendary = items.Where(i => i.RarityCategory == ItemRarity.Legendary);
			IEnumerable<IItem> epic = items.Where(i => i.RarityCategory == ItemRarity.Epic);
			IEnumerable<IItem> rare = items.Where(i => i.RarityCategory == ItemRarity.Rare);
			IEnumerable<IItem> uncommon = items.Where(i => i.RarityCategory == ItemRarity.Uncommon);
			IEnumerable<IItem> common = items.Where(i => i.RarityCategory == ItemRarity.Common);

			// Prints Floor plus one.
			writer.Write("Loot for level " + (level.Floor + 1));
			writer.WriteLine(chest ? " (with royal chest)" : " (without royal chest)");

			int count;
			if (displayUnique)
			{
				writer.WriteLine("\tUnique: " + unique.Count());
				// Sub-counts print only when nonzero. Items that are neither Equippable nor
				// Consumable count only toward the rarity total.
				if ((count = unique.Where(i => i is Equippable).Count()) > 0)
					writer.WriteLine("\t\tEquipment: " + count);
				if ((count = unique.Where(i => i is Consumable).Count()) > 0)
					writer.WriteLine("\t\tConsumable: " + count);
			}

			if (displayLegendary)
			{
				writer.WriteLine("\tLegendary: " + legendary.Count());
				if ((count = legendary.Where(i => i is Equippable).Count()) > 0)
					writer.WriteLine("\t\tEquipment: " + count);
				if ((count = legendary.Where(i => i is Consumable).Count()) > 0)
					writer.WriteLine("\t\tConsumable: " + count);
			}

			if (displayEpic)
			{
				writer.WriteLine("\tEpic: " + epic.Count());
				if ((count = epic.Where(i => i is Equippable).Count()) > 0)
					writer.WriteLine("\t\tEquipment: " + count);
				if ((count = epic.Where(i => i is Consumable).Count()) > 0)
					writer.WriteLine("\t\tConsumable: " + count);
			}

			if (displayRare)
			{
				writer.WriteLine("\tRare: " + rare.Count());
				if ((count = rare.Where(i => i is Equippable).Count()) > 0)
					writer.WriteLine("\t\tEquipment: " + count);
				if ((count = rare.Where(i => i is Consumable).Count()) > 0)
					writer.WriteLine("\t\tConsumable: " + count);
			}

			if (displayUncommon)
			{
				writer.WriteLine("\tUncommon: " + uncommon.Count());
				if ((count = uncommon.Where(i => i is Equippable).Count()) > 0)
					writer.WriteLine("\t\tEquipment: " + count);
				if ((count = uncommon.Where(i => i is Consumable).Count()) > 0)
					writer.WriteLine("\t\tConsumable: " + count);
			}

			if (displayCommon)
			{
				writer.WriteLine("\tCommon: " + common.Count());
				if ((count = common.Where(i => i is Equippable).Count()) > 0)
					writer.WriteLine("\t\tEquipment: " + count);
				if ((count = common.Where(i => i is Consumable).Count()) > 0)
					writer.WriteLine("\t\tConsumable: " + count);
			}

			IEnumerable<IItem> equipment = items.Where(i => i is Equippable);
			IEnumerable<IItem> consumable = items.Where(i => i is Consumable);

			if (byCategory)
			{
				writer.WriteLine();

				writer.WriteLine("\tEquipment: " + equipment.Count());
				// The cast holds because equipment contains only Equippable items. Weapon counts
				// by slot while the lines below count by base class, so their sum can differ from
				// this total.
				writer.WriteLine("\t\tWeapon: " + equipment.Where(i => ((Equippable)i).EquipmentSlot == EquipmentSlot.EitherHand || ((Equippable)i).EquipmentSlot == EquipmentSlot.MainHand || ((Equippable)i).EquipmentSlot == EquipmentSlot.OffHand || ((Equippable)i).EquipmentSlot == EquipmentSlot.TwoHanded).Count());
				writer.WriteLine("\t\t\tAxe: " + equipment.Where(i => i is BaseAxe).Count());
				writer.WriteLine("\t\t\tDagger: " + equipment.Where(i => i is BaseDagger).Count());
				writer.WriteLine("\t\t\tShield: " + equipment.Where(i => i is BaseShield).Count());
				writer.WriteLine("\t\t\tStaff: " + equipment.Where(i => i is BaseStaff).Count());
				writer.WriteLine("\t\t\tSword: " + equipment.Where(i => i is BaseSword).Count());
				writer.WriteLine("\t\t\tTwo-handed Axe: " + equipment.Where(i => i is BaseTwoHandedAxe).Count());
				writer.WriteLine("\t\t\tTwo-handed Sword: " + equipment.Where(i => i is BaseTwoHandedSword).Count());
				writer.WriteLine("\t\tArmor: " + equipment.Where(i => ((Equippable)i).EquipmentSlot == EquipmentSlot.Armor || ((Equippable)i).EquipmentSlot == EquipmentSlot.Boots).Count());
				writer.WriteLine("\t\t\tArmor: " + equipment.Where(i => i is BaseArmor).Count());
				writer.WriteLine("\t\t\tBoots: " + equipment.Where(i => i is BaseBoots).Count());
				writer.WriteLine("\t\tAccessory: " + equipment.Where(i => i is BaseAccessory).Count());

				writer.WriteLine("\tConsumable: " + consumable.Count());
				writer.WriteLine("\t\tPotion: " + consumable.Where(i => i is BasePotion).Count());
				writer.WriteLine("\t\tTome: " + consumable.Where(i => i is Tome).Count());
				writer.WriteLine("\t\tScrolls: " + consumable.Where(i => i is BaseScroll).Count());
				// Consumables that are not a potion, tome or scroll.
				writer.WriteLine("\t\tOther: " + consumable.Where(i => !(i is BasePotion) && !(i is Tome) && !(i is BaseScroll)).Count());
			}

			// Now write out all the items in a pretty format.
			writer.WriteLine();

			List<KeyValuePair<string, IItem>> kvps = new List<KeyValuePair<string, IItem>>();
			for (int i = 0; i < items.Count; i++)
			{
				kvps.Add(new KeyValuePair<string, IItem>(sources[i], items[i]));
			}

			// Sorted by rarity descending in enum order, then by name, then by hazard descending.
			foreach (KeyValuePair<string, IItem> kvp in kvps.OrderByDescending(kvp => kvp.Value.RarityCategory).ThenBy(kvp => kvp.Value.DisplayName).ThenByDescending(kvp => kvp.Value.Hazard))
			{
				IItem item = kvp.Value;
				if ((item.RarityCategory == ItemRarity.Common && displayCommon != false || item.RarityCategory == ItemRarity.Uncommon && displayUncommon != false || item.RarityCategory == ItemRarity.Rare && displayRare != false || item.RarityCategory == ItemRarity.Epic && displayEpic != false || item.RarityCategory == ItemRarity.Legendary && displayLegendary != false || item.RarityCategory == ItemRarity.Unique && displayUnique != false)) 
				{
					// Builds labels like "[Rare 3] Name"; the hazard is omitted when it is 0.
					string str = "[" + item.RarityCategory + (item.Hazard != 0 ? " " + item.Hazard : "") + "] " + item.DisplayName;

					Consumable consumable_;
					if ((consumable_ = item as Consumable) != null && consumable_.Charges > 1)
					{
						str += " (charges: " + consumable_.Charges + ")";
					}

					// Truncating to 59 and padding to 60 puts "<- source" at column 60; a
					// 42-character label gets 18 spaces.
					if (str.Length > 59)
					{
						str = str.Substring(0, 59);
					}

					// Right-pad
					str += new string(' ', 60 - str.Length);

					str += "<- " + kvp.Key;

					writer.WriteLine(str);
				}
			}

			writer.WriteLine("");
		}

		#endregion
	}
}
