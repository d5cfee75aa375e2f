using Galsavel.Framework;
using Steamworks;
using System;
using System.Collections.Generic;

#if GALSAVEL_COMPATIBLE
namespace MidBoss.Steam
{
	/// <summary>
	/// An abstract type for achievements in MidBoss.
	/// </summary>
	public abstract class Achievement
	{
		/// <summary>
		/// Gets the string ID of this achievement.
		/// </summary>
		public abstract string IDString { get; }
		/// <summary>
		/// Gets the numerical value of this achievement.
		/// </summary>
		public abstract int IDValue { get; }

		/// <summary>
		/// Gets the name of this achievement.
		/// </summary>
		public string Name;

		/// <summary>
		/// Gets the description of this achievement.
		/// </summary>
		public string Description;

		/// <summary>
		/// Gets a value indicating whether this achievement is unlocked or not.
		/// </summary>
		public bool Unlocked;

		/// <summary>
		/// Gets a function used to check if this achievement is unlocked.
		/// </summary>
		public Func<Achievement, bool> CheckUnlock;

		/// <summary>
		/// Initializes a new achievement.
		/// </summary>
		/// <param name="name">The name of the achievement.</param>
		/// <param name="desc">The description of the achievement.</param>
		public Achievement(string name, string desc)
		{
			Name = name;
			Description = desc;
			Unlocked = false;
		}
	}

	/// <summary>
	/// A class for achievements in MidBoss.
	/// </summary>
	/// <typeparam name="T">An enumerated type of IDs.</typeparam>
	public class Achievement<T> : Achievement where T : struct, IConvertible
	{
		/// <summary>
		/// Gets the achievement ID of this achievement.
		/// </summary>
		public readonly T ID;

		/// <summary>
		/// Initializes a new instance of the Achievement class.
		/// </summary>
		/// <param name="id">The ID of the achievement.</param>
		/// <param name="name">The name of the achievement.</param>
		/// <param name="desc">The description of the achievement.</param>
		public Achievement(T id, string name, string desc) : base(name, desc)
		{
			if (!typeof(T).IsEnum)
			{
				throw new ArgumentException("T in Achievement<T> must be an enumerated type");
			}
			ID = id;
		}

		/// <summary>
		/// Gets the ID of this achievement.
		/// </summary>
		public override string IDString
		{
			get
			{
				return ID.ToStringInvariant();
			}
		}

		/// <summary>
		/// Gets the ID of this achievement as a number.
		/// </summary>
		public override int IDValue
		{
			get
			{
				return Convert.ToInt32(ID);
			}
		}
	}

	/// <summary>
	/// A class defining additional implementation details for MidBoss's
	/// Steamworks implementation.
	/// </summary>
	public static class MidBossSteam
	{
		/// <summary>
		/// A table of defined achievements.
		/// </summary>
		public static readonly Dictionary<AchievementType, Achievement> Achievements = new Dictionary<AchievementType, Achievement>
		{
			{ AchievementType.ACH_POSSESSION, new Achievement<AchievementType>(
				AchievementType.ACH_POSSESSION, "Possession",
				"Possess your first creature")
			},
			{ AchievementType.ACH_ON_YOUR_WAY, new Achievement<AchievementType>(
				AchievementType.ACH_ON_YOUR_WAY, "On your way",
				"Meet the cat merchant")
			},
			{ AchievementType.ACH_ATTACK_THE_DARKNESS, new Achievement<AchievementType>(
				AchievementType.ACH_ATTACK_THE_DARKNESS, "I'm attacking the darkness!",
				"Destroy 50 inanimate objects with magic missile")
			},
			{ AchievementType.ACH_GREATFISH, new Achievement<AchievementType>(
				AchievementType.ACH_GREATFISH, "Cratefish are great fish",
				"Liberate 450 cratefish")
			},
			{ AchievementType.ACH_FAVORED_BY_GODS, new Achievement<AchievementType>(
				AchievementType.ACH_FAVORED_BY_GODS, "Favored by the gods",
				"Gain a major blessing from all four gods")
			},
			{ AchievementType.ACH_REANIMATE, new Achievement<AchievementType>(
				AchievementType.ACH_REANIMATE, "Today is not a good day to die",
				"Reanimate on death")
			},
			{ AchievementType.ACH_SHARE_CARD, new Achievement<AchievementType>(
				AchievementType.ACH_SHARE_CARD, "Misery loves company",
				"Share a death card on social media")
			},
			{ AchievementType.ACH_IMPORT_CARD, new Achievement<AchievementType>(
				AchievementType.ACH_IMPORT_CARD, "Let me show you how it's done",
				"Import a death card")
			},
			{ AchievementType.ACH_FULL_HOUSE, new Achievement<AchievementType>(
				AchievementType.ACH_FULL_HOUSE, "Full house",
				"Start a game with 6 pieces of grave goods")
			},
			{ AchievementType.ACH_VOID_KEEPER, new Achievement<AchievementType>(
				AchievementType.ACH_VOID_KEEPER, "Void keeper",
				"Beat the game")
			},
			{ AchievementType.ACH_LUCKY, new Achievement<AchievementType>(
				AchievementType.ACH_LUCKY, "Do you feel lucky, punk",
				"Get a lucky drop with a x16 multiplier")
			},
			{ AchievementType.ACH_RETRO, new Achievement<AchievementType>(
				AchievementType.ACH_RETRO, "90s Kid",
				"Unlock all retro mode filters")
			},
			{ AchievementType.ACH_VENGEANCE, new Achievement<AchievementType>(
				AchievementType.ACH_VENGEANCE, "Revenge is a dish best served cold",
				"Kill the skeleton and zombie from the intro cutscene")
			},
			{ AchievementType.ACH_GRANDMASTER, new Achievement<AchievementType>(
				AchievementType.ACH_GRANDMASTER, "Form grandmaster",
				"Master every form in the game in a single run")
			},
			{ AchievementType.ACH_YARNBALLS, new Achievement<AchievementType>(
				AchievementType.ACH_YARNBALLS, "Yarnballs for the yarnball god",
				"Accumulate 5,000 yarnballs in a single run")
			},
			{ AchievementType.ACH_BLACKSMITH, new Achievement<AchievementType>(
				AchievementType.ACH_BLACKSMITH, "Stop! Hammer time",
				"Pretend to be a smithy 200 times")
			},
			{ AchievementType.ACH_NUCLEAR_OPTION, new Achievement<AchievementType>(
				AchievementType.ACH_NUCLEAR_OPTION, "The nuclear option",
				"Kill 6 creatures with a single attack")
			},
			{ AchievementType.ACH_ICONOCLAST, new Achievement<AchievementType>(
				AchievementType.ACH_ICONOCLAST, "Iconoclast",
				"Vandalize 50 shrines")
			},
			{ AchievementType.ACH_GOLDEN_TICKET, new Achievement<AchievementType>(
				AchievementType.ACH_GOLDEN_TICKET, "Behind the scenes",
				"")
			},
			{ AchievementType.ACH_LICH_LORDS, new Achievement<AchievementType>(
				AchievementType.ACH_LICH_LORDS, "I can dance all day",
				"")
			},
			{ AchievementType.ACH_GLITCH, new Achievement<AchievementType>(
				AchievementType.ACH_GLITCH, "ERROR: ACHIEVEMENT CORRUPT",
				"")
			},
			{ AchievementType.ACH_FLOPPY_DISK, new Achievement<AchievementType>(
				AchievementType.ACH_FLOPPY_DISK, "Yo dawg",
				"Unlock the power of Mid OS and boot up MidBoss Classic")
			}
		};

		/// <summary>
		/// A table of defined stats.
		/// </summary>
		public static Dictionary<string, Stat<int>> Stats = new Dictionary<string, Stat<int>>();

		/// <summary>
		/// A table of the user's items.
		/// </summary>
		public static Dictionary<SteamItems, ItemDetails> Items = new Dictionary<SteamItems, ItemDetails>();

		/// <summary>
		/// Adds statistics and achievements to a Steam manager.
		/// </summary>
		/// <param name="manager">The Steam manager to add stats and achievements to.</param>
		public static void AddStatsAndAchievements(this ISteamManager manager)
		{
			manager.Stats.AddAchievements(Achievements.Values);

			AddStat(manager, "MagicMissileDestroyCount");
			AddStat(manager, "Cratefish");
			AddStat(manager, "BlessedByGods");
			AddStat(manager, "BlessedByDevyn");
			AddStat(manager, "BlessedByRavinder");
			AddStat(manager, "BlessedByStack");
			AddStat(manager, "BlessedByTrask");
			AddStat(manager, "PretendSmithy");
			AddStat(manager, "ShrinesVandalized");
		}

		/// <summary>
		/// Adds a given statistic to a Steam manager.
		/// </summary>
		/// <param name="manager">The Steam manager to add a stat to.</param>
		/// <param name="name">The name of the stat.</param>
		private static void AddStat(ISteamManager manager, string name)
		{
			Stats.Add(name, manager.Stats.AddIntStat(name));
		}

		/// <summary>
		/// Updates the local table of items from the user's current inventory.
		/// </summary>
		/// <param name="manager">The Steam manager to retrieve the inventory from.</param>
		/// <returns>An inventory result to wait for to get the user's items.</returns>
		public static InventoryResult UpdateItems(this ISteamManager manager)
		{
			var res = manager.Inventory.GetAllItems();

			var itemValues = new HashSet<SteamItems>((SteamItems[])typeof(SteamItems).GetEnumValues());

			if (res != null)
			{
				res.OnReady += r =>
				{
					if (res.Items != null)
					{
						foreach (var item in res.Items)
						{
							if (itemValues.Contains((SteamItems)item.ID))
							{
								Items[(SteamItems)item.ID] = item;
							}
						}
					}
				};
			}

			return res;
		}
	}
}
#endif
