/*
 * Keeps per-record game counters, such as damage, kills, items and turns. Each counter is bumped
 * by an increment method, and when the record counts towards the global figures, that method also
 * adds the same amount to Engine.TotalsStats and raises Engine.BestInGameStats to this record's
 * value if it is higher. GetStats turns the counters into a sectioned, labeled list for display.
 * Records are saved as deflate-compressed XML, and a static background thread, started on first
 * use of the class, runs threaded saves one at a time. Some increments also push Steam stats or
 * unlock achievements.
 */
namespace MidBoss.PC
{
	using MidBoss.Events;
	using Galsavel.Framework.IO;
	using Galsavel.Framework.Xml;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using System.Threading;
	using System.Xml.Linq;

	using MidBoss;
	using MidBoss.Items;
	using MidBoss.Steam;

	/// <summary>
	/// Instances are plain counter bags, while every threading field is static and shared. So
	/// across all Statistics objects only one threaded save can be pending at a time, whichever
	/// instance requested it.
	/// </summary>
	[Saved]
	public class Statistics : IXSerializable<Statistics>, IXSerializable, IXAutoSerializable<Statistics>
	{
		//	Saved
		private bool countsTowardsGlobal;
		/// <summary>
		/// Shown as "Turn count" in GetStats. The separate turnsPassed counter is kept and saved by
		/// IncrementTurnsPassed but not listed by GetStats.
		/// </summary>
		private int turnCount;
		private int tilesMoved;
		private int cratefish;
		/// <summary>
		/// A high-water mark, not a sum: SetMaxYarnBalls only ever raises it, and
		/// IncrementTotalYarnBalls adds only to the totals record, never to this field.
		/// </summary>
		private int yarnBalls;
		private int experience;
		private int formPoints;
		private int levelsGained;
		private Dictionary<string, int> formEquippedTurns;
		/// <summary>
		/// Keyed by the rarity enum, so GetStats orders these rows by the enum's integer value
		/// rather than by name.
		/// </summary>
		private Dictionary<ItemRarity, int> droppedItemRarities;
		private Dictionary<string, int> droppedItemCategories;
		private int consumablesUsed;
		private Dictionary<string, int> consumableTypesUsed;
		private int doorsOpened;
		private int diedCount;
		private int depossessCount;
		private int possessCount;
		private int summonCount;
		private int minionCount;
		private int trapsSprung;
		private int itemsBought;
		private int upgradesBought;
		private int itemsDropped;
		private int unidentifiedItemsDropped;
		private int monstersKilled;
		private Dictionary<string, int> monsterTypesKilled;
		private int itemsUncursed;
		private int itemsBlessed;
		private int itemsIdentified;
		private int cutscenesSkipped;
		private int identifySpent;
		private int uncurseSpent;
		private int containersOpened;
		private Dictionary<string, int> containerTypesOpened;
		private int itemsSmashed;
		private Dictionary<string, int> itemTypesSmashed;
		private int altarsUsed;
		private int cursesCount;
		private int favorsCount;
		private int minorBlessingCount;
		private int majorBlessingCount;
		private int shrinesVandalized;
		private int pretendSmithCount;
		private int luckyDrops;
		/// <summary>
		/// Per record this is the largest multiplier seen. On the totals record, SetLuckyMultiplier
		/// instead adds every reported value, which is why GetStats labels the row "Total" there
		/// and "Best" elsewhere.
		/// </summary>
		private int luckyMultiplier;
		private int turnsPassed;
		private int manaSpent;
		private int staminaSpent;
		private int damageDone;
		private int magDamageDone;
		private int physDamageDone;
		private int conditionDmgDone;
		private int poisonDmgDone;
		private int fireDmgDone;
		private int damageTaken;
		private int magDamageTaken;
		private int physDamageTaken;
		private int conditionDmgTaken;
		private int poisonDmgTaken;
		private int fireDmgTaken;
		private int amountHealed;
		private int manaGained;
		private int masteryProcs;
		private int inanimateObjectDmg;
		private int attacksMissed;
		private int attacksDodged;
		private int criticalHits;
		private int cheatedDeath;
		/// <summary>
		/// Keyed by ability type string. Neither this nor abilityStaUsed is listed by GetStats;
		/// both are reached through their public properties.
		/// </summary>
		private Dictionary<string, int> abilityManaUsed;
		private Dictionary<string, int> abilityStaUsed;
		private int magicMissileDestroyCount;
		/// <summary>
		/// Only this record is updated by IncrementGodVandalCount; no totals or best entry is kept
		/// for it.
		/// </summary>
		private Dictionary<string, int> godVandalCount;
		/// <summary>
		/// IncrementShamrocks updates the totals and best records whether or not
		/// countsTowardsGlobal is set.
		/// </summary>
		private int shamrocks;

		//	Unsaved
		[Unsaved]
		private List<string> unlockedRetroModes;
		/// <summary>
		/// Not written by ToAutoXml. ToXml writes it only for the totals record, and FromXml always
		/// reads it, defaulting to false when the element is absent.
		/// </summary>
		[Unsaved]
		private bool merchantAggro;
		/// <summary>
		/// Saved only on the totals record through ToXml, and loaded back without any filtering,
		/// unlike unlockedRetroModes.
		/// </summary>
		[Unsaved]
		private List<string> unlockedThemes;
		/// <summary>
		/// Fixed list filled by the static constructor. UnlockRetroMode needs every entry unlocked
		/// before granting the achievement, and FromXml keeps only saved modes found here.
		/// </summary>
		[Unsaved]
		private static readonly List<string> allRetroModes;

		//	Variables to keep track of thread
		private static Thread thread;

		/// <summary>
		/// Volatile because Stop writes it on the caller's thread while BackgroundSave polls it in
		/// a loop; without that, the loop could keep a stale value and never end.
		/// </summary>
		private static volatile bool exitThread;
		/// <summary>
		/// Set by threaded Save and cleared by the background thread after the save runs. It is
		/// also the gate: threaded Save returns early while it is true, and non-threaded Save spins
		/// until it is false.
		/// </summary>
		private static volatile bool isSaving;
		/// <summary>
		/// Guards only saveAction, so the background thread reads either null or a fully stored
		/// closure.
		/// </summary>
		private static object saveLock;
		/// <summary>
		/// Holds at most one pending save closure. The background thread runs it and then sets it
		/// back to null.
		/// </summary>
		private static Action saveAction;
		/// <summary>
		/// Renamed backup paths waiting to be deleted. Entries whose delete fails stay queued for
		/// the next save or for Stop; access goes through tempFilesLock.
		/// </summary>
		private static List<string> tempFiles;
		private static object tempFilesLock;

		/// <summary>
		/// Read-only view of the shamrock count; it changes only through IncrementShamrocks or
		/// loading.
		/// </summary>
		public int Shamrocks => shamrocks;

		//*******************************************************************************
		//	Constructors
		//-------------------------------------------------------------------------------

		public Statistics()
		{
			// Every increment indexes the dictionaries directly, so they must exist from
			// construction onward.
			this.CreateCollections();
		}

		/// <summary>
		/// Chains to the parameterless constructor so the collections exist before the flag is set.
		/// Load also overwrites the flag afterwards on loaded records.
		/// </summary>
		public Statistics(bool countsForGlobal)
			: this()
		{
			this.countsTowardsGlobal = countsForGlobal;
		}

		//*******************************************************************************
		//	Initialization methods
		//-------------------------------------------------------------------------------

		private void CreateCollections()
		{
			// The ?? keeps any collection already present, which matters when FromXml calls this
			// after loading: loaded data survive, and only fields loaded as a Null element, and
			// therefore set to null, get an empty dictionary. For example, a save holding a Null
			// element for monsterTypesKilled ends up with an empty dictionary here.
			this.formEquippedTurns = this.formEquippedTurns ?? new Dictionary<string, int>();
			this.droppedItemRarities = this.droppedItemRarities ?? new Dictionary<ItemRarity, int>();
			this.droppedItemCategories = this.droppedItemCategories ?? new Dictionary<string, int>();
			this.consumableTypesUsed = this.consumableTypesUsed ?? new Dictionary<string, int>();
			this.monsterTypesKilled = this.monsterTypesKilled ?? new Dictionary<string, int>();
			this.containerTypesOpened = this.containerTypesOpened ?? new Dictionary<string, int>();
			this.itemTypesSmashed = this.itemTypesSmashed ?? new Dictionary<string, int>();
			this.abilityManaUsed = this.abilityManaUsed ?? new Dictionary<string, int>();
			this.abilityStaUsed = this.abilityStaUsed ?? new Dictionary<string, int>();
			this.unlockedRetroModes = this.unlockedRetroModes ?? new List<string>();
			this.unlockedThemes = this.unlockedThemes ?? new List<string>();
			this.godVandalCount = this.godVandalCount ?? new Dictionary<string, int>();
		}

		//*******************************************************************************
		//	Purpose:	Updates and increments stats
		//-------------------------------------------------------------------------------

		public void UnlockRetroMode(string mode)
		{
			// A repeated mode is not added twice, so the list acts as a set. The achievement is
			// granted only after every one of the twelve entries in allRetroModes is present; the
			// loop returns at the first one missing. A mode outside that list is still stored but
			// never counts, and FromXml drops it on reload.
			if (!this.unlockedRetroModes.Contains(mode)) this.unlockedRetroModes.Add(mode);

			foreach (string m in allRetroModes)
				if (!this.unlockedRetroModes.Contains(m))
					return;

			Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_RETRO]);
		}

		/// <summary>
		/// Per-key counters follow one pattern: seed a missing key with 0, then add the value. For
		/// example, calling this with ("Dash", 3) on an empty dictionary first stores 0 and then 3.
		/// The global branch passes the same delta to the totals record's own method, so the totals
		/// record keeps its own per-key sum.
		/// </summary>
		public void IncrementAbilityStaUsed(string type, int value = 1)
		{
			int val;
			if (!this.abilityStaUsed.TryGetValue(type, out val)) this.abilityStaUsed[type] = 0;
			this.abilityStaUsed[type] += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.IncrementAbilityStaUsed(type, value);
				// Here val is reused to hold the best record's current entry, or 0 if the key is
				// missing. The best entry becomes the larger of that and this record's new count:
				// best 40 and run 55 gives 55, while best 60 and run 55 keeps 60.
				if (!Engine.BestInGameStats.abilityStaUsed.TryGetValue(type, out val)) val = 0;
				Engine.BestInGameStats.abilityStaUsed[type] = Math.Max(val, this.abilityStaUsed[type]);
			}
		}

		/// <summary>
		/// Same per-key pattern as IncrementAbilityStaUsed, applied to mana instead of stamina.
		/// </summary>
		public void IncrementAbilityManaUsed(string type, int value = 1)
		{
			int val;
			if (!this.abilityManaUsed.TryGetValue(type, out val)) this.abilityManaUsed[type] = 0;
			this.abilityManaUsed[type] += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.IncrementAbilityManaUsed(type, value);
				if (!Engine.BestInGameStats.abilityManaUsed.TryGetValue(type, out val)) val = 0;
				Engine.BestInGameStats.abilityManaUsed[type] = Math.Max(val, this.abilityManaUsed[type]);
			}
		}

		/// <summary>
		/// Scalar counters follow one pattern: add the value locally, then, if this record counts
		/// towards the global figures, add the same delta to the totals and raise the best record
		/// only if this record now exceeds it. For example, with 3 misses here, a best of 10 and
		/// value 2, this record becomes 5, the totals rise by 2 and the best stays 10.
		/// </summary>
		public void IncrementAttacksMissed(int value = 1)
		{
			this.attacksMissed += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.attacksMissed += value;
				Engine.BestInGameStats.attacksMissed = Math.Max(Engine.BestInGameStats.attacksMissed, this.attacksMissed);
			}
		}

		/// <summary>
		/// Shown under "Combat" as "Attacks dodged" by GetStats.
		/// </summary>
		public void IncrementAttacksDodged(int value = 1)
		{
			this.attacksDodged += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.attacksDodged += value;
				Engine.BestInGameStats.attacksDodged = Math.Max(Engine.BestInGameStats.attacksDodged, this.attacksDodged);
			}
		}

		/// <summary>
		/// Besides the usual counter update, this unlocks an achievement on every call while Steam
		/// is initialized, whether or not the record counts towards the global figures.
		/// </summary>
		public void IncrementCheatedDeath(int value = 1)
		{
			this.cheatedDeath += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.cheatedDeath += value;
				Engine.BestInGameStats.cheatedDeath = Math.Max(Engine.BestInGameStats.cheatedDeath, this.cheatedDeath);
			}

			if (this.SteamInitialized) Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_REANIMATE]);
		}

		/// <summary>
		/// Same scalar pattern; a value of 0 leaves the counters unchanged but still re-runs the
		/// best comparison.
		/// </summary>
		public void IncrementCriticalHits(int value = 1)
		{
			this.criticalHits += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.criticalHits += value;
				Engine.BestInGameStats.criticalHits = Math.Max(Engine.BestInGameStats.criticalHits, this.criticalHits);
			}
		}

		/// <summary>
		/// Listed as "Inanimate object damage" in the Combat section.
		/// </summary>
		public void IncrementInanimateObjectDmg(int value = 1)
		{
			this.inanimateObjectDmg += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.inanimateObjectDmg += value;
				Engine.BestInGameStats.inanimateObjectDmg = Math.Max(Engine.BestInGameStats.inanimateObjectDmg, this.inanimateObjectDmg);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed as "Mastery procs".
		/// </summary>
		public void IncrementMasteryProcs(int value = 1)
		{
			this.masteryProcs += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.masteryProcs += value;
				Engine.BestInGameStats.masteryProcs = Math.Max(Engine.BestInGameStats.masteryProcs, this.masteryProcs);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed as "Amount healed" near the end of the Combat section.
		/// </summary>
		public void IncrementAmountHealed(int value = 1)
		{
			this.amountHealed += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.amountHealed += value;
				Engine.BestInGameStats.amountHealed = Math.Max(Engine.BestInGameStats.amountHealed, this.amountHealed);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed as "Mana gained".
		/// </summary>
		public void IncrementManaGained(int value = 1)
		{
			this.manaGained += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.manaGained += value;
				Engine.BestInGameStats.manaGained = Math.Max(Engine.BestInGameStats.manaGained, this.manaGained);
			}
		}

		/// <summary>
		/// Fire and poison damage are shown in GetStats two tab levels under "Damage done". Each
		/// counter is fed only by its own method, so callers report each category separately;
		/// nothing here sums them.
		/// </summary>
		public void IncrementFireDamageDone(int value = 1)
		{
			this.fireDmgDone += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.fireDmgDone += value;
				Engine.BestInGameStats.fireDmgDone = Math.Max(Engine.BestInGameStats.fireDmgDone, this.fireDmgDone);
			}
		}

		/// <summary>
		/// Second-level row under condition damage in GetStats.
		/// </summary>
		public void IncrementPoisonDamageDone(int value = 1)
		{
			this.poisonDmgDone += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.poisonDmgDone += value;
				Engine.BestInGameStats.poisonDmgDone = Math.Max(Engine.BestInGameStats.poisonDmgDone, this.poisonDmgDone);
			}
		}

		/// <summary>
		/// First-level row under "Damage done".
		/// </summary>
		public void IncrementConditionDamageDone(int value = 1)
		{
			this.conditionDmgDone += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.conditionDmgDone += value;
				Engine.BestInGameStats.conditionDmgDone = Math.Max(Engine.BestInGameStats.conditionDmgDone, this.conditionDmgDone);
			}
		}

		/// <summary>
		/// First-level row under "Damage done", next to physical damage.
		/// </summary>
		public void IncrementMagDamageDone(int value = 1)
		{
			this.magDamageDone += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.magDamageDone += value;
				Engine.BestInGameStats.magDamageDone = Math.Max(Engine.BestInGameStats.magDamageDone, this.magDamageDone);
			}
		}

		/// <summary>
		/// First-level row under "Damage done".
		/// </summary>
		public void IncrementPhysDamageDone(int value = 1)
		{
			this.physDamageDone += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.physDamageDone += value;
				Engine.BestInGameStats.physDamageDone = Math.Max(Engine.BestInGameStats.physDamageDone, this.physDamageDone);
			}
		}

		/// <summary>
		/// The top-level total is its own counter; GetStats does not add the breakdown rows into
		/// it.
		/// </summary>
		public void IncrementDamageDone(int value = 1)
		{
			this.damageDone += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.damageDone += value;
				Engine.BestInGameStats.damageDone = Math.Max(Engine.BestInGameStats.damageDone, this.damageDone);
			}
		}

		/// <summary>
		/// The damage-taken counters mirror the damage-done ones, with the same two-level breakdown
		/// in GetStats.
		/// </summary>
		public void IncrementFireDamageTaken(int value = 1)
		{
			this.fireDmgTaken += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.fireDmgTaken += value;
				Engine.BestInGameStats.fireDmgTaken = Math.Max(Engine.BestInGameStats.fireDmgTaken, this.fireDmgTaken);
			}
		}

		/// <summary>
		/// Second-level row under condition damage taken.
		/// </summary>
		public void IncrementPoisonDamageTaken(int value = 1)
		{
			this.poisonDmgTaken += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.poisonDmgTaken += value;
				Engine.BestInGameStats.poisonDmgTaken = Math.Max(Engine.BestInGameStats.poisonDmgTaken, this.poisonDmgTaken);
			}
		}

		/// <summary>
		/// First-level row under "Damage taken".
		/// </summary>
		public void IncrementConditionDamageTaken(int value = 1)
		{
			this.conditionDmgTaken += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.conditionDmgTaken += value;
				Engine.BestInGameStats.conditionDmgTaken = Math.Max(Engine.BestInGameStats.conditionDmgTaken, this.conditionDmgTaken);
			}
		}

		/// <summary>
		/// First-level row under "Damage taken".
		/// </summary>
		public void IncrementMagDamageTaken(int value = 1)
		{
			this.magDamageTaken += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.magDamageTaken += value;
				Engine.BestInGameStats.magDamageTaken = Math.Max(Engine.BestInGameStats.magDamageTaken, this.magDamageTaken);
			}
		}

		/// <summary>
		/// First-level row under "Damage taken".
		/// </summary>
		public void IncrementPhysDamageTaken(int value = 1)
		{
			this.physDamageTaken += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.physDamageTaken += value;
				Engine.BestInGameStats.physDamageTaken = Math.Max(Engine.BestInGameStats.physDamageTaken, this.physDamageTaken);
			}
		}

		/// <summary>
		/// Top-level taken total, kept apart from its breakdown rows.
		/// </summary>
		public void IncrementDamageTaken(int value = 1)
		{
			this.damageTaken += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.damageTaken += value;
				Engine.BestInGameStats.damageTaken = Math.Max(Engine.BestInGameStats.damageTaken, this.damageTaken);
			}
		}

		/// <summary>
		/// Kept, saved and merged into the global figures like the others, but GetStats lists
		/// turnCount rather than this counter.
		/// </summary>
		public void IncrementTurnsPassed(int value = 1)
		{
			this.turnsPassed += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.turnsPassed += value;
				Engine.BestInGameStats.turnsPassed = Math.Max(Engine.BestInGameStats.turnsPassed, this.turnsPassed);
			}
		}

		/// <summary>
		/// Listed first in the Combat section as "Mana spent".
		/// </summary>
		public void IncrementManaSpent(int value = 1)
		{
			this.manaSpent += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.manaSpent += value;
				Engine.BestInGameStats.manaSpent = Math.Max(Engine.BestInGameStats.manaSpent, this.manaSpent);
			}
		}

		/// <summary>
		/// Listed as "Stamina spent" in the Combat section.
		/// </summary>
		public void IncrementStaminaSpent(int value = 1)
		{
			this.staminaSpent += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.staminaSpent += value;
				Engine.BestInGameStats.staminaSpent = Math.Max(Engine.BestInGameStats.staminaSpent, this.staminaSpent);
			}
		}

		/// <summary>
		/// Listed under "Economy" as "Lucky yarn drops".
		/// </summary>
		public void IncrementLuckyDrops(int value = 1)
		{
			this.luckyDrops += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.luckyDrops += value;
				Engine.BestInGameStats.luckyDrops = Math.Max(Engine.BestInGameStats.luckyDrops, this.luckyDrops);
			}
		}

		/// <summary>
		/// After the usual update, this also adds the same value to the "PretendSmithy" Steam stat
		/// when Steam is initialized, regardless of countsTowardsGlobal.
		/// </summary>
		public void IncrementPretendSmithCount(int value = 1)
		{
			this.pretendSmithCount += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.pretendSmithCount += value;
				Engine.BestInGameStats.pretendSmithCount = Math.Max(Engine.BestInGameStats.pretendSmithCount, this.pretendSmithCount);
			}

			this.IncrementSteamStat("PretendSmithy", value);
		}

		/// <summary>
		/// After the usual update, this also adds to the "ShrinesVandalized" Steam stat when Steam
		/// is initialized.
		/// </summary>
		public void IncrementShrinesVandalized(int value = 1)
		{
			this.shrinesVandalized += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.shrinesVandalized += value;
				Engine.BestInGameStats.shrinesVandalized = Math.Max(Engine.BestInGameStats.shrinesVandalized, this.shrinesVandalized);
			}

			this.IncrementSteamStat("ShrinesVandalized", value);
		}

		/// <summary>
		/// Same scalar pattern, listed as "Times cursed" in the Environment section.
		/// </summary>
		public void IncrementCursesCount(int value = 1)
		{
			this.cursesCount += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.cursesCount += value;
				Engine.BestInGameStats.cursesCount = Math.Max(Engine.BestInGameStats.cursesCount, this.cursesCount);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed as "Favors received".
		/// </summary>
		public void IncrementFavorsCount(int value = 1)
		{
			this.favorsCount += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.favorsCount += value;
				Engine.BestInGameStats.favorsCount = Math.Max(Engine.BestInGameStats.favorsCount, this.favorsCount);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed as "Minor blessings".
		/// </summary>
		public void IncrementMinorBlessingCount(int value = 1)
		{
			this.minorBlessingCount += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.minorBlessingCount += value;
				Engine.BestInGameStats.minorBlessingCount = Math.Max(Engine.BestInGameStats.minorBlessingCount, this.minorBlessingCount);
			}
		}

		/// <summary>
		/// Only counts blessings; which god gave one goes to Steam separately through
		/// SetMajorBlessingByGod.
		/// </summary>
		public void IncrementMajorBlessingCount(int value = 1)
		{
			this.majorBlessingCount += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.majorBlessingCount += value;
				Engine.BestInGameStats.majorBlessingCount = Math.Max(Engine.BestInGameStats.majorBlessingCount, this.majorBlessingCount);
			}
		}

		/// <summary>
		/// Touches only Steam stats and no counter of this record, and does nothing unless Steam is
		/// initialized.
		/// </summary>
		public void SetMajorBlessingByGod(string name)
		{
			if (this.SteamInitialized)
			{
				// The name is lowercased with the invariant culture, so "Trask" and "TRASK" match
				// alike. An unmatched name sets no per-god stat but still falls through to the
				// recount below.
				switch (name.ToLowerInvariant())
				{
					case "devyn":
						Engine.Steam.Stats.SetStat(MidBossSteam.Stats["BlessedByDevyn"], 1);
						break;
					case "ravinder":
						Engine.Steam.Stats.SetStat(MidBossSteam.Stats["BlessedByRavinder"], 1);
						break;
					case "trask":
						Engine.Steam.Stats.SetStat(MidBossSteam.Stats["BlessedByTrask"], 1);
						break;
					case "stack":
						Engine.Steam.Stats.SetStat(MidBossSteam.Stats["BlessedByStack"], 1);
						break;
				}

				// The recount reads the Value of each of the four per-god stats and counts those
				// above zero. For example, if Devyn and Trask already read 1 and Stack is now set,
				// the total written is 3.
				var godsBlessing = 0;
				if (MidBossSteam.Stats["BlessedByDevyn"].Value > 0) ++godsBlessing;
				if (MidBossSteam.Stats["BlessedByRavinder"].Value > 0) ++godsBlessing;
				if (MidBossSteam.Stats["BlessedByTrask"].Value > 0) ++godsBlessing;
				if (MidBossSteam.Stats["BlessedByStack"].Value > 0) ++godsBlessing;

				Engine.Steam.Stats.SetStat(MidBossSteam.Stats["BlessedByGods"], godsBlessing);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed as "Altars used".
		/// </summary>
		public void IncrementAltarsUsed(int value = 1)
		{
			this.altarsUsed += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.altarsUsed += value;
				Engine.BestInGameStats.altarsUsed = Math.Max(Engine.BestInGameStats.altarsUsed, this.altarsUsed);
			}
		}

		/// <summary>
		/// The headline "Items dropped" row; the rarity and category rows under it come from their
		/// own methods and are not summed into this one.
		/// </summary>
		public void IncrementItemsDropped(int value = 1)
		{
			this.itemsDropped += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.itemsDropped += value;
				Engine.BestInGameStats.itemsDropped = Math.Max(Engine.BestInGameStats.itemsDropped, this.itemsDropped);
			}
		}

		/// <summary>
		/// Per-key pattern for smashed item types; the "Bookshelf" key is also read by
		/// BookshelvesSmashed.
		/// </summary>
		public void IncrementItemTypesSmashed(string type, int value = 1)
		{
			int val;
			if (!this.itemTypesSmashed.TryGetValue(type, out val)) this.itemTypesSmashed[type] = 0;
			this.itemTypesSmashed[type] += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.IncrementItemTypesSmashed(type, value);
				if (!Engine.BestInGameStats.itemTypesSmashed.TryGetValue(type, out val)) val = 0;
				Engine.BestInGameStats.itemTypesSmashed[type] = Math.Max(val, this.itemTypesSmashed[type]);
			}
		}

		/// <summary>
		/// Top-level "Items smashed" row in the Environment section; the per-type rows under it are
		/// fed separately.
		/// </summary>
		public void IncrementItemsSmashed(int value = 1)
		{
			this.itemsSmashed += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.itemsSmashed += value;
				Engine.BestInGameStats.itemsSmashed = Math.Max(Engine.BestInGameStats.itemsSmashed, this.itemsSmashed);
			}
		}

		/// <summary>
		/// Per-key pattern for container types, shown indented under "Containers opened".
		/// </summary>
		public void IncrementContainerTypesOpened(string type, int value = 1)
		{
			int val;
			if (!this.containerTypesOpened.TryGetValue(type, out val)) this.containerTypesOpened[type] = 0;
			this.containerTypesOpened[type] += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.IncrementContainerTypesOpened(type, value);
				if (!Engine.BestInGameStats.containerTypesOpened.TryGetValue(type, out val)) val = 0;
				Engine.BestInGameStats.containerTypesOpened[type] = Math.Max(val, this.containerTypesOpened[type]);
			}
		}

		/// <summary>
		/// Top-level "Containers opened" row.
		/// </summary>
		public void IncrementContainersOpened(int value = 1)
		{
			this.containersOpened += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.containersOpened += value;
				Engine.BestInGameStats.containersOpened = Math.Max(Engine.BestInGameStats.containersOpened, this.containersOpened);
			}
		}

		/// <summary>
		/// Listed under "Economy" as yarn spent identifying.
		/// </summary>
		public void IncrementIdentifySpent(int value = 1)
		{
			this.identifySpent += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.identifySpent += value;
				Engine.BestInGameStats.identifySpent = Math.Max(Engine.BestInGameStats.identifySpent, this.identifySpent);
			}
		}

		/// <summary>
		/// Listed under "Economy" as yarn spent uncursing.
		/// </summary>
		public void IncrementUncurseSpent(int value = 1)
		{
			this.uncurseSpent += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.uncurseSpent += value;
				Engine.BestInGameStats.uncurseSpent = Math.Max(Engine.BestInGameStats.uncurseSpent, this.uncurseSpent);
			}
		}

		/// <summary>
		/// Listed at the end of the General section.
		/// </summary>
		public void IncrementCutscenesSkipped(int value = 1)
		{
			this.cutscenesSkipped += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.cutscenesSkipped += value;
				Engine.BestInGameStats.cutscenesSkipped = Math.Max(Engine.BestInGameStats.cutscenesSkipped, this.cutscenesSkipped);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed in the Items section.
		/// </summary>
		public void IncrementItemsUncursed(int value = 1)
		{
			this.itemsUncursed += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.itemsUncursed += value;
				Engine.BestInGameStats.itemsUncursed = Math.Max(Engine.BestInGameStats.itemsUncursed, this.itemsUncursed);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed in the Items section.
		/// </summary>
		public void IncrementItemsBlessed(int value = 1)
		{
			this.itemsBlessed += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.itemsBlessed += value;
				Engine.BestInGameStats.itemsBlessed = Math.Max(Engine.BestInGameStats.itemsBlessed, this.itemsBlessed);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed in the Items section.
		/// </summary>
		public void IncrementItemsIdentified(int value = 1)
		{
			this.itemsIdentified += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.itemsIdentified += value;
				Engine.BestInGameStats.itemsIdentified = Math.Max(Engine.BestInGameStats.itemsIdentified, this.itemsIdentified);
			}
		}

		/// <summary>
		/// Per-key pattern. GetStats lists these rows indented under "Monsters killed", sorted by
		/// key.
		/// </summary>
		public void IncrementMonsterTypesKilled(string type, int value = 1)
		{
			int val;
			if (!this.monsterTypesKilled.TryGetValue(type, out val)) this.monsterTypesKilled[type] = 0;
			this.monsterTypesKilled[type] += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.IncrementMonsterTypesKilled(type, value);
				if (!Engine.BestInGameStats.monsterTypesKilled.TryGetValue(type, out val)) val = 0;
				Engine.BestInGameStats.monsterTypesKilled[type] = Math.Max(val, this.monsterTypesKilled[type]);
			}
		}

		/// <summary>
		/// Top-level kill count, fed apart from the per-type rows.
		/// </summary>
		public void IncrementMonstersKilled(int value = 1)
		{
			this.monstersKilled += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.monstersKilled += value;
				Engine.BestInGameStats.monstersKilled = Math.Max(Engine.BestInGameStats.monstersKilled, this.monstersKilled);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed in the Items section.
		/// </summary>
		public void IncrementUnidentifiedItemsDropped(int value = 1)
		{
			this.unidentifiedItemsDropped += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.unidentifiedItemsDropped += value;
				Engine.BestInGameStats.unidentifiedItemsDropped = Math.Max(Engine.BestInGameStats.unidentifiedItemsDropped, this.unidentifiedItemsDropped);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed under "Economy".
		/// </summary>
		public void IncrementItemsBought(int value = 1)
		{
			this.itemsBought += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.itemsBought += value;
				Engine.BestInGameStats.itemsBought = Math.Max(Engine.BestInGameStats.itemsBought, this.itemsBought);
			}
		}

		/// <summary>
		/// Counts upgrades bought, but GetStats labels it "Upgrades unlocked" in the General
		/// section.
		/// </summary>
		public void IncrementUpgradesBought(int value = 1)
		{
			this.upgradesBought += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.upgradesBought += value;
				Engine.BestInGameStats.upgradesBought = Math.Max(Engine.BestInGameStats.upgradesBought, this.upgradesBought);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed in the Environment section.
		/// </summary>
		public void IncrementTrapsSprung(int value = 1)
		{
			this.trapsSprung += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.trapsSprung += value;
				Engine.BestInGameStats.trapsSprung = Math.Max(Engine.BestInGameStats.trapsSprung, this.trapsSprung);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed as "Minions created".
		/// </summary>
		public void IncrementMinionCount(int value = 1)
		{
			this.minionCount += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.minionCount += value;
				Engine.BestInGameStats.minionCount = Math.Max(Engine.BestInGameStats.minionCount, this.minionCount);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed as "Creatures summoned".
		/// </summary>
		public void IncrementSummonCount(int value = 1)
		{
			this.summonCount += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.summonCount += value;
				Engine.BestInGameStats.summonCount = Math.Max(Engine.BestInGameStats.summonCount, this.summonCount);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed in the General section.
		/// </summary>
		public void IncrementPossessCount(int value = 1)
		{
			this.possessCount += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.possessCount += value;
				Engine.BestInGameStats.possessCount = Math.Max(Engine.BestInGameStats.possessCount, this.possessCount);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed in the General section.
		/// </summary>
		public void IncrementDepossessCount(int value = 1)
		{
			this.depossessCount += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.depossessCount += value;
				Engine.BestInGameStats.depossessCount = Math.Max(Engine.BestInGameStats.depossessCount, this.depossessCount);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed as "Times died".
		/// </summary>
		public void IncrementDiedCount(int value = 1)
		{
			this.diedCount += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.diedCount += value;
				Engine.BestInGameStats.diedCount = Math.Max(Engine.BestInGameStats.diedCount, this.diedCount);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed in the Environment section.
		/// </summary>
		public void IncrementDoorsOpened(int value = 1)
		{
			this.doorsOpened += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.doorsOpened += value;
				Engine.BestInGameStats.doorsOpened = Math.Max(Engine.BestInGameStats.doorsOpened, this.doorsOpened);
			}
		}

		/// <summary>
		/// Per-key pattern keyed by the rarity enum. GetStats prints each entry as "&lt;rarity&gt;
		/// items".
		/// </summary>
		public void IncrementDroppedItemRarity(ItemRarity rarity, int value = 1)
		{
			int val;
			if (!this.droppedItemRarities.TryGetValue(rarity, out val)) this.droppedItemRarities[rarity] = 0;
			this.droppedItemRarities[rarity] += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.IncrementDroppedItemRarity(rarity, value);
				if (!Engine.BestInGameStats.droppedItemRarities.TryGetValue(rarity, out val)) val = 0;
				Engine.BestInGameStats.droppedItemRarities[rarity] = Math.Max(val, this.droppedItemRarities[rarity]);
			}
		}

		/// <summary>
		/// A null category is counted under "Other", so dictionary lookups never receive a null
		/// key.
		/// </summary>
		public void IncrementDroppedItemCategory(string category, int value = 1)
		{
			category = category ?? "Other";
			int val;
			if (!this.droppedItemCategories.TryGetValue(category, out val)) this.droppedItemCategories[category] = 0;
			this.droppedItemCategories[category] += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.IncrementDroppedItemCategory(category, value);
				if (!Engine.BestInGameStats.droppedItemCategories.TryGetValue(category, out val)) val = 0;
				Engine.BestInGameStats.droppedItemCategories[category] = Math.Max(val, this.droppedItemCategories[category]);
			}
		}

		/// <summary>
		/// Top-level "Consumables used" row; its per-type rows come from
		/// IncrementConsumableTypesUsed.
		/// </summary>
		public void IncrementConsumablesUsed(int value = 1)
		{
			this.consumablesUsed += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.consumablesUsed += value;
				Engine.BestInGameStats.consumablesUsed = Math.Max(Engine.BestInGameStats.consumablesUsed, this.consumablesUsed);
			}
		}

		/// <summary>
		/// A null category falls back to "Other", the same as dropped item categories.
		/// </summary>
		public void IncrementConsumableTypesUsed(string category, int value = 1)
		{
			category = category ?? "Other";
			int val;
			if (!this.consumableTypesUsed.TryGetValue(category, out val)) this.consumableTypesUsed[category] = 0;
			this.consumableTypesUsed[category] += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.IncrementConsumableTypesUsed(category, value);
				if (!Engine.BestInGameStats.consumableTypesUsed.TryGetValue(category, out val)) val = 0;
				Engine.BestInGameStats.consumableTypesUsed[category] = Math.Max(val, this.consumableTypesUsed[category]);
			}
		}

		/// <summary>
		/// A null name is counted as "Other". Unlike the other increments, this has no global
		/// branch.
		/// </summary>
		public void IncrementGodVandalCount(string name, int value = 1)
		{
			name = name ?? "Other";

			if (!this.godVandalCount.TryGetValue(name, out var val))
				this.godVandalCount[name] = 0;
			this.godVandalCount[name] += value;
		}

		/// <summary>
		/// Plain setter. The flag is saved only on the totals record through ToXml.
		/// </summary>
		public void SetMerchantAggro(bool value)
		{
			this.merchantAggro = value;
		}

		/// <summary>
		/// Same scalar pattern, listed first in the General section.
		/// </summary>
		public void IncrementTurnCount(int value = 1)
		{
			this.turnCount += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.turnCount += value;
				Engine.BestInGameStats.turnCount = Math.Max(Engine.BestInGameStats.turnCount, this.turnCount);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed as "Tiles moved".
		/// </summary>
		public void IncrementTilesMoved(int value = 1)
		{
			this.tilesMoved += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.tilesMoved += value;
				Engine.BestInGameStats.tilesMoved = Math.Max(Engine.BestInGameStats.tilesMoved, this.tilesMoved);
			}
		}

		/// <summary>
		/// A null sequence is ignored and null forms are skipped. Distinct means that two equipped
		/// forms with the same FormName add the value only once per call. A null FormName can still
		/// pass Distinct; the private overload then returns -1, the totals record is still called,
		/// and the best record is left untouched.
		/// </summary>
		public void IncrementFormEquippedTurns(IEnumerable<Form> forms, int value = 1)
		{
			if (forms == null) return;

			foreach (var formName in forms.Where(f => f != null).Select(f => f.FormName).Distinct())
			{
				int current = this.IncrementFormEquippedTurns(formName, value);
				if (this.countsTowardsGlobal)
				{
					Engine.TotalsStats.IncrementFormEquippedTurns(formName, value);
					int best;
					if (formName != null && current >= 0)
					{
						if (!Engine.BestInGameStats.formEquippedTurns.TryGetValue(formName, out best)) best = 0;
						Engine.BestInGameStats.formEquippedTurns[formName] = Math.Max(best, current);
					}
				}
			}
		}

		/// <summary>
		/// Returns the new per-form count, or -1 for a null name so the caller can skip the best
		/// update.
		/// </summary>
		private int IncrementFormEquippedTurns(string formName, int value)
		{
			if (formName != null)
			{
				if (!this.formEquippedTurns.TryGetValue(formName, out int val)) this.formEquippedTurns[formName] = 0;
				this.formEquippedTurns[formName] += value;
				return this.formEquippedTurns[formName];
			}

			return -1;
		}

		/// <summary>
		/// After the usual update, this adds to the "Cratefish" Steam stat when Steam is
		/// initialized.
		/// </summary>
		public void IncrementCratefish(int value = 1)
		{
			this.cratefish += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.cratefish += value;
				Engine.BestInGameStats.cratefish = Math.Max(Engine.BestInGameStats.cratefish, this.cratefish);
			}

			this.IncrementSteamStat("Cratefish", value);
		}

		/// <summary>
		/// Adds only to the totals record, and only when this record counts towards the global
		/// figures; this record's own yarnBalls is unchanged.
		/// </summary>
		public void IncrementTotalYarnBalls(int value = 1)
		{
			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.yarnBalls += value;
			}
		}

		/// <summary>
		/// Keeps the maximum rather than a sum. For example, reporting 3000 after 4200 leaves 4200.
		/// Once this record's value reaches 5000, the achievement unlock is called on every later
		/// call.
		/// </summary>
		public void SetMaxYarnBalls(int value)
		{
			this.yarnBalls = Math.Max(value, this.yarnBalls);

			if (this.countsTowardsGlobal)
			{
				Engine.BestInGameStats.yarnBalls = Math.Max(value, Engine.BestInGameStats.yarnBalls);
			}

			if (this.yarnBalls >= 5000)
				Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_YARNBALLS]);
		}

		/// <summary>
		/// This record and the best record keep the larger value, while the totals record adds
		/// every reported value. For example, reporting 8 and then 4 leaves this record at 8 but
		/// adds 12 to the totals. Reaching 16 here triggers the achievement unlock.
		/// </summary>
		public void SetLuckyMultiplier(int value)
		{
			this.luckyMultiplier = Math.Max(value, this.luckyMultiplier);

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.luckyMultiplier += value;
				Engine.BestInGameStats.luckyMultiplier = Math.Max(value, Engine.BestInGameStats.luckyMultiplier);
			}

			if (this.luckyMultiplier >= 16)
				Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_LUCKY]);
		}

		/// <summary>
		/// Same scalar pattern, listed as "Experience gained".
		/// </summary>
		public void IncrementExperience(int value = 1)
		{
			this.experience += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.experience += value;
				Engine.BestInGameStats.experience = Math.Max(Engine.BestInGameStats.experience, this.experience);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed as "Form points gained".
		/// </summary>
		public void IncrementFormPoints(int value = 1)
		{
			this.formPoints += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.formPoints += value;
				Engine.BestInGameStats.formPoints = Math.Max(Engine.BestInGameStats.formPoints, this.formPoints);
			}
		}

		/// <summary>
		/// Same scalar pattern, listed as "Levels gained".
		/// </summary>
		public void IncrementLevelsGained(int value = 1)
		{
			this.levelsGained += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.levelsGained += value;
				Engine.BestInGameStats.levelsGained = Math.Max(Engine.BestInGameStats.levelsGained, this.levelsGained);
			}
		}

		/// <summary>
		/// After the usual update, this adds to the "MagicMissileDestroyCount" Steam stat when
		/// Steam is initialized. GetStats does not list this counter.
		/// </summary>
		public void IncrementMagicMissileDestroyCount(int value = 1)
		{
			this.magicMissileDestroyCount += value;

			if (this.countsTowardsGlobal)
			{
				Engine.TotalsStats.magicMissileDestroyCount += value;
				Engine.BestInGameStats.magicMissileDestroyCount = Math.Max(Engine.BestInGameStats.magicMissileDestroyCount, this.magicMissileDestroyCount);
			}

			this.IncrementSteamStat("MagicMissileDestroyCount", value);
		}

		/// <summary>
		/// Has no countsTowardsGlobal check: the totals and best records are updated for every
		/// record, including ones that do not count towards the global figures.
		/// </summary>
		public void IncrementShamrocks(int value = 1)
		{
			this.shamrocks += value;
			Engine.TotalsStats.shamrocks += value;
			Engine.BestInGameStats.shamrocks = Math.Max(Engine.BestInGameStats.shamrocks, this.shamrocks);
		}

		/// <summary>
		/// Reads the stat's current Value, adds the value and writes the sum back. It does nothing
		/// when Steam is not initialized.
		/// </summary>
		private void IncrementSteamStat(string name, int value)
		{
			if (this.SteamInitialized)
			{
				var stat = MidBossSteam.Stats[name];
				var newVal = stat.Value + value;
				Engine.Steam.Stats.SetStat(stat, newVal);
			}
		}

		/// <summary>
		/// A lazy iterator, so the counters are read while the caller enumerates, not when this is
		/// called. Rows built with only a label act as section headers, rows with an empty label
		/// act as blank spacers, and tab prefixes indent sub-rows by one or two levels.
		/// </summary>
		public IEnumerable<Statistic> GetStats()
		{
			var firstEvent = true;
			foreach (var evt in SpecialEvent.OrderedEvents)
			{
				// Each special event is checked against the current UTC time. Events that are
				// inactive, or that report no statistics for this record, add nothing.
				if (!evt.IsActive(DateTime.UtcNow))
					continue;

				var evtStats = evt.GetStatistics(this).ToList();
				if (evtStats.Count <= 0)
					continue;

				// The "Events" header is emitted once, before the first event that has rows, so no
				// empty section appears when no event qualifies.
				if (firstEvent)
				{
					firstEvent = false;
					yield return new Statistic("Events");
				}

				foreach (var stat in evtStats)
				{
					yield return stat;
				}
			}

			// A spacer follows the events block only if at least one event row was emitted.
			if (!firstEvent)
			{
				yield return new Statistic(string.Empty);
			}

			yield return new Statistic("General");
			yield return new Statistic("Turn count", this.turnCount);
			yield return new Statistic("Experience gained", this.experience);
			yield return new Statistic("Form points gained", this.formPoints);
			yield return new Statistic("Levels gained", this.levelsGained);
			yield return new Statistic("Upgrades unlocked", this.upgradesBought);
			yield return new Statistic("Times died", this.diedCount);
			yield return new Statistic("Times depossessed", this.depossessCount);
			yield return new Statistic("Times possessed", this.possessCount);
			yield return new Statistic("Cheated death", this.cheatedDeath);
			yield return new Statistic("Cutscenes skipped", this.cutscenesSkipped);

			yield return new Statistic(string.Empty);
			yield return new Statistic("Combat");
			yield return new Statistic("Mana spent", this.manaSpent);
			yield return new Statistic("Stamina spent", this.staminaSpent);
			yield return new Statistic("Damage done", this.damageDone);
			yield return new Statistic("\tPhysical damage done", this.physDamageDone);
			yield return new Statistic("\tMagic damage done", this.magDamageDone);
			yield return new Statistic("\tCondition damage done", this.conditionDmgDone);
			yield return new Statistic("\t\tPoison damage done", this.poisonDmgDone);
			yield return new Statistic("\t\tFire damage done", this.fireDmgDone);
			yield return new Statistic("Damage taken", this.damageTaken);
			yield return new Statistic("\tPhysical damage taken", this.physDamageTaken);
			yield return new Statistic("\tMagic damage taken", this.magDamageTaken);
			yield return new Statistic("\tCondition damage taken", this.conditionDmgTaken);
			yield return new Statistic("\t\tPoison damage taken", this.poisonDmgTaken);
			yield return new Statistic("\t\tFire damage taken", this.fireDmgTaken);
			yield return new Statistic("Inanimate object damage", this.inanimateObjectDmg);
			yield return new Statistic("Attacks dodged", this.attacksDodged);
			yield return new Statistic("Attacks missed", this.attacksMissed);
			yield return new Statistic("Critical hits", this.criticalHits);
			yield return new Statistic("Mastery procs", this.masteryProcs);
			yield return new Statistic("Amount healed", this.amountHealed);
			yield return new Statistic("Mana gained", this.manaGained);

			yield return new Statistic(string.Empty);
			yield return new Statistic("Monsters");
			yield return new Statistic("Minions created", this.minionCount);
			yield return new Statistic("Creatures summoned", this.summonCount);
			yield return new Statistic("Monsters killed", this.monstersKilled);

			// Per-type rows are sorted by key with the default string comparer, so their order
			// does not depend on insertion order.
			foreach (var kvp in this.monsterTypesKilled.OrderBy(item => item.Key))
			{
				yield return new Statistic("\t" + kvp.Key, kvp.Value);
			}

			yield return new Statistic(string.Empty);
			yield return new Statistic("Forms equipped turn count");
			// Using linq sorted by alphabetical order
			foreach (var kvp in this.formEquippedTurns.OrderBy(item => item.Key))
			{
				yield return new Statistic(kvp.Key, kvp.Value);
			}

			yield return new Statistic(string.Empty);
			yield return new Statistic("Economy");
			yield return new Statistic("Yarn balls earned", this.yarnBalls);
			yield return new Statistic("Lucky yarn drops", this.luckyDrops);
			// The casts to object force a reference comparison, so only the actual totals instance
			// gets the "Total " label; every other record shows "Best ".
			yield return new Statistic(((object)this == (object)Engine.TotalsStats ? "Total " : "Best ") + "lucky drop multiplier", this.luckyMultiplier);
			yield return new Statistic("Cratefish freed", this.cratefish);
			yield return new Statistic("Items bought", this.itemsBought);
			yield return new Statistic("Yarn spent identifying", this.identifySpent);
			yield return new Statistic("Yarn spent uncursing", this.uncurseSpent);

			yield return new Statistic(string.Empty);
			yield return new Statistic("Items");
			yield return new Statistic("Items dropped", this.itemsDropped);

			// Rarities are ordered by the enum's integer value; the key's string form provides the
			// label.
			foreach (var kvp in this.droppedItemRarities.OrderBy(item => (int)item.Key))
			{
				yield return new Statistic("\t" + kvp.Key + " items", kvp.Value);
			}

			// Category rows are listed straight after the rarity rows under "Items dropped", with
			// the same one-tab indent.
			foreach (var kvp in this.droppedItemCategories.OrderBy(item => item.Key))
			{
				yield return new Statistic("\t" + kvp.Key, kvp.Value);
			}
			yield return new Statistic("Unidentified items dropped", this.unidentifiedItemsDropped);
			yield return new Statistic("Items identified", this.itemsIdentified);
			yield return new Statistic("Items uncursed", this.itemsUncursed);
			yield return new Statistic("Items blessed", this.itemsBlessed);
			yield return new Statistic("Consumables used", this.consumablesUsed);

			foreach (var kvp in this.consumableTypesUsed.OrderBy(item => item.Key))
			{
				yield return new Statistic("\t" + kvp.Key, kvp.Value);
			}

			yield return new Statistic(string.Empty);
			yield return new Statistic("Environment");
			yield return new Statistic("Tiles moved", this.tilesMoved);
			yield return new Statistic("Doors opened", this.doorsOpened);
			yield return new Statistic("Traps sprung", this.trapsSprung);
			yield return new Statistic("Containers opened", this.containersOpened);

			foreach (var kvp in this.containerTypesOpened.OrderBy(item => item.Key))
			{
				yield return new Statistic("\t" + kvp.Key, kvp.Value);
			}

			yield return new Statistic("Items smashed", this.itemsSmashed);

			foreach (var kvp in this.itemTypesSmashed.OrderBy(item => item.Key))
			{
				yield return new Statistic("\t" + kvp.Key, kvp.Value);
			}

			yield return new Statistic("Shrines vandalized", this.shrinesVandalized);
			yield return new Statistic("Altars used", this.altarsUsed);
			yield return new Statistic("Favors received", this.favorsCount);
			yield return new Statistic("Minor blessings", this.minorBlessingCount);
			yield return new Statistic("Major blessings", this.majorBlessingCount);
			yield return new Statistic("Times cursed", this.cursesCount);
			yield return new Statistic("Pretended to be smithy", this.pretendSmithCount);
		}

		//*******************************************************************************
		//	Purpose:	Saving and loading
		//-------------------------------------------------------------------------------

		public bool SteamInitialized => Engine.Steam != null && Engine.Steam.Initialized;
		/// <summary>
		/// The public dictionary and list properties below return the live instances, so callers
		/// that change them change this record and what gets saved.
		/// </summary>
		public bool CountsTowardsGlobal => this.countsTowardsGlobal;
		public int TurnCount => this.turnCount;
		public int Cratefish => this.cratefish;
		public int Experience => this.experience;
		public int FormPoints => this.formPoints;
		public int LevelsGained => this.levelsGained;
		public int MagicMissileDestroyCount => this.magicMissileDestroyCount;
		public int YarnBalls => this.yarnBalls;
		public bool MerchantAggro => this.merchantAggro;
		public Dictionary<string, int> FormEquippedTurns => this.formEquippedTurns;
		public Dictionary<string, int> AbilityManaUsed => this.abilityManaUsed;
		public Dictionary<string, int> AbilityStaUsed => this.abilityStaUsed;
		public List<string> UnlockedRetroModes => this.unlockedRetroModes;
		
		/// <summary>
		/// Reads the "Bookshelf" key of the smashed-item counts and returns 0 when that key is
		/// absent.
		/// </summary>
		public int BookshelvesSmashed
		{
			get { return this.itemTypesSmashed.TryGetValue("Bookshelf", out int val) ? val : 0; }
		}
		
		public List<string> UnlockedThemes => this.unlockedThemes;

		public Dictionary<string, int> GodVandalCount => this.godVandalCount;

		/// <summary>
		/// Exposes the static list itself, shared by every instance.
		/// </summary>
		public static List<string> AllRetroModes => allRetroModes;

		public virtual XElement ToAutoXml(XElement xml = null)
		{
			// When ToXml passes its element in, the fields are appended after any unlock elements
			// already added there; otherwise a fresh "Statistics" element is used.
			xml ??= new XElement("Statistics");
			// Each field is written as an element carrying a name attribute equal to the field
			// name; FromAutoXml matches on that attribute. A null collection is written as a
			// "Null" element with the same name attribute. Value-type fields always take the ToXml
			// branch.
			if (this.countsTowardsGlobal != null) xml.Add(this.countsTowardsGlobal.ToXml(name: "countsTowardsGlobal")); else xml.Add(new XElement("Null", new XAttribute("name", "countsTowardsGlobal")));
			if (this.turnCount != null) xml.Add(this.turnCount.ToXml(name: "turnCount")); else xml.Add(new XElement("Null", new XAttribute("name", "turnCount")));
			if (this.tilesMoved != null) xml.Add(this.tilesMoved.ToXml(name: "tilesMoved")); else xml.Add(new XElement("Null", new XAttribute("name", "tilesMoved")));
			if (this.cratefish != null) xml.Add(this.cratefish.ToXml(name: "cratefish")); else xml.Add(new XElement("Null", new XAttribute("name", "cratefish")));
			if (this.yarnBalls != null) xml.Add(this.yarnBalls.ToXml(name: "yarnBalls")); else xml.Add(new XElement("Null", new XAttribute("name", "yarnBalls")));
			if (this.experience != null) xml.Add(this.experience.ToXml(name: "experience")); else xml.Add(new XElement("Null", new XAttribute("name", "experience")));
			if (this.formPoints != null) xml.Add(this.formPoints.ToXml(name: "formPoints")); else xml.Add(new XElement("Null", new XAttribute("name", "formPoints")));
			if (this.levelsGained != null) xml.Add(this.levelsGained.ToXml(name: "levelsGained")); else xml.Add(new XElement("Null", new XAttribute("name", "levelsGained")));
			if (this.formEquippedTurns != null) xml.Add(this.formEquippedTurns.ToXml(name: "formEquippedTurns")); else xml.Add(new XElement("Null", new XAttribute("name", "formEquippedTurns")));
			if (this.droppedItemRarities != null) xml.Add(this.droppedItemRarities.ToXml(name: "droppedItemRarities")); else xml.Add(new XElement("Null", new XAttribute("name", "droppedItemRarities")));
			if (this.droppedItemCategories != null) xml.Add(this.droppedItemCategories.ToXml(name: "droppedItemCategories")); else xml.Add(new XElement("Null", new XAttribute("name", "droppedItemCategories")));
			if (this.consumablesUsed != null) xml.Add(this.consumablesUsed.ToXml(name: "consumablesUsed")); else xml.Add(new XElement("Null", new XAttribute("name", "consumablesUsed")));
			if (this.consumableTypesUsed != null) xml.Add(this.consumableTypesUsed.ToXml(name: "consumableTypesUsed")); else xml.Add(new XElement("Null", new XAttribute("name", "consumableTypesUsed")));
			if (this.doorsOpened != null) xml.Add(this.doorsOpened.ToXml(name: "doorsOpened")); else xml.Add(new XElement("Null", new XAttribute("name", "doorsOpened")));
			if (this.diedCount != null) xml.Add(this.diedCount.ToXml(name: "diedCount")); else xml.Add(new XElement("Null", new XAttribute("name", "diedCount")));
			if (this.depossessCount != null) xml.Add(this.depossessCount.ToXml(name: "depossessCount")); else xml.Add(new XElement("Null", new XAttribute("name", "depossessCount")));
			if (this.possessCount != null) xml.Add(this.possessCount.ToXml(name: "possessCount")); else xml.Add(new XElement("Null", new XAttribute("name", "possessCount")));
			if (this.summonCount != null) xml.Add(this.summonCount.ToXml(name: "summonCount")); else xml.Add(new XElement("Null", new XAttribute("name", "summonCount")));
			if (this.minionCount != null) xml.Add(this.minionCount.ToXml(name: "minionCount")); else xml.Add(new XElement("Null", new XAttribute("name", "minionCount")));
			if (this.trapsSprung != null) xml.Add(this.trapsSprung.ToXml(name: "trapsSprung")); else xml.Add(new XElement("Null", new XAttribute("name", "trapsSprung")));
			if (this.itemsBought != null) xml.Add(this.itemsBought.ToXml(name: "itemsBought")); else xml.Add(new XElement("Null", new XAttribute("name", "itemsBought")));
			if (this.upgradesBought != null) xml.Add(this.upgradesBought.ToXml(name: "upgradesBought")); else xml.Add(new XElement("Null", new XAttribute("name", "upgradesBought")));
			if (this.itemsDropped != null) xml.Add(this.itemsDropped.ToXml(name: "itemsDropped")); else xml.Add(new XElement("Null", new XAttribute("name", "itemsDropped")));
			if (this.unidentifiedItemsDropped != null) xml.Add(this.unidentifiedItemsDropped.ToXml(name: "unidentifiedItemsDropped")); else xml.Add(new XElement("Null", new XAttribute("name", "unidentifiedItemsDropped")));
			if (this.monstersKilled != null) xml.Add(this.monstersKilled.ToXml(name: "monstersKilled")); else xml.Add(new XElement("Null", new XAttribute("name", "monstersKilled")));
			if (this.monsterTypesKilled != null) xml.Add(this.monsterTypesKilled.ToXml(name: "monsterTypesKilled")); else xml.Add(new XElement("Null", new XAttribute("name", "monsterTypesKilled")));
			if (this.itemsUncursed != null) xml.Add(this.itemsUncursed.ToXml(name: "itemsUncursed")); else xml.Add(new XElement("Null", new XAttribute("name", "itemsUncursed")));
			if (this.itemsBlessed != null) xml.Add(this.itemsBlessed.ToXml(name: "itemsBlessed")); else xml.Add(new XElement("Null", new XAttribute("name", "itemsBlessed")));
			if (this.itemsIdentified != null) xml.Add(this.itemsIdentified.ToXml(name: "itemsIdentified")); else xml.Add(new XElement("Null", new XAttribute("name", "itemsIdentified")));
			if (this.cutscenesSkipped != null) xml.Add(this.cutscenesSkipped.ToXml(name: "cutscenesSkipped")); else xml.Add(new XElement("Null", new XAttribute("name", "cutscenesSkipped")));
			if (this.identifySpent != null) xml.Add(this.identifySpent.ToXml(name: "identifySpent")); else xml.Add(new XElement("Null", new XAttribute("name", "identifySpent")));
			if (this.uncurseSpent != null) xml.Add(this.uncurseSpent.ToXml(name: "uncurseSpent")); else xml.Add(new XElement("Null", new XAttribute("name", "uncurseSpent")));
			if (this.containersOpened != null) xml.Add(this.containersOpened.ToXml(name: "containersOpened")); else xml.Add(new XElement("Null", new XAttribute("name", "containersOpened")));
			if (this.containerTypesOpened != null) xml.Add(this.containerTypesOpened.ToXml(name: "containerTypesOpened")); else xml.Add(new XElement("Null", new XAttribute("name", "containerTypesOpened")));
			if (this.itemsSmashed != null) xml.Add(this.itemsSmashed.ToXml(name: "itemsSmashed")); else xml.Add(new XElement("Null", new XAttribute("name", "itemsSmashed")));
			if (this.itemTypesSmashed != null) xml.Add(this.itemTypesSmashed.ToXml(name: "itemTypesSmashed")); else xml.Add(new XElement("Null", new XAttribute("name", "itemTypesSmashed")));
			if (this.altarsUsed != null) xml.Add(this.altarsUsed.ToXml(name: "altarsUsed")); else xml.Add(new XElement("Null", new XAttribute("name", "altarsUsed")));
			if (this.cursesCount != null) xml.Add(this.cursesCount.ToXml(name: "cursesCount")); else xml.Add(new XElement("Null", new XAttribute("name", "cursesCount")));
			if (this.favorsCount != null) xml.Add(this.favorsCount.ToXml(name: "favorsCount")); else xml.Add(new XElement("Null", new XAttribute("name", "favorsCount")));
			if (this.minorBlessingCount != null) xml.Add(this.minorBlessingCount.ToXml(name: "minorBlessingCount")); else xml.Add(new XElement("Null", new XAttribute("name", "minorBlessingCount")));
			if (this.majorBlessingCount != null) xml.Add(this.majorBlessingCount.ToXml(name: "majorBlessingCount")); else xml.Add(new XElement("Null", new XAttribute("name", "majorBlessingCount")));
			if (this.shrinesVandalized != null) xml.Add(this.shrinesVandalized.ToXml(name: "shrinesVandalized")); else xml.Add(new XElement("Null", new XAttribute("name", "shrinesVandalized")));
			if (this.pretendSmithCount != null) xml.Add(this.pretendSmithCount.ToXml(name: "pretendSmithCount")); else xml.Add(new XElement("Null", new XAttribute("name", "pretendSmithCount")));
			if (this.luckyDrops != null) xml.Add(this.luckyDrops.ToXml(name: "luckyDrops")); else xml.Add(new XElement("Null", new XAttribute("name", "luckyDrops")));
			if (this.luckyMultiplier != null) xml.Add(this.luckyMultiplier.ToXml(name: "luckyMultiplier")); else xml.Add(new XElement("Null", new XAttribute("name", "luckyMultiplier")));
			if (this.turnsPassed != null) xml.Add(this.turnsPassed.ToXml(name: "turnsPassed")); else xml.Add(new XElement("Null", new XAttribute("name", "turnsPassed")));
			if (this.manaSpent != null) xml.Add(this.manaSpent.ToXml(name: "manaSpent")); else xml.Add(new XElement("Null", new XAttribute("name", "manaSpent")));
			if (this.staminaSpent != null) xml.Add(this.staminaSpent.ToXml(name: "staminaSpent")); else xml.Add(new XElement("Null", new XAttribute("name", "staminaSpent")));
			if (this.damageDone != null) xml.Add(this.damageDone.ToXml(name: "damageDone")); else xml.Add(new XElement("Null", new XAttribute("name", "damageDone")));
			if (this.magDamageDone != null) xml.Add(this.magDamageDone.ToXml(name: "magDamageDone")); else xml.Add(new XElement("Null", new XAttribute("name", "magDamageDone")));
			if (this.physDamageDone != null) xml.Add(this.physDamageDone.ToXml(name: "physDamageDone")); else xml.Add(new XElement("Null", new XAttribute("name", "physDamageDone")));
			if (this.conditionDmgDone != null) xml.Add(this.conditionDmgDone.ToXml(name: "conditionDmgDone")); else xml.Add(new XElement("Null", new XAttribute("name", "conditionDmgDone")));
			if (this.poisonDmgDone != null) xml.Add(this.poisonDmgDone.ToXml(name: "poisonDmgDone")); else xml.Add(new XElement("Null", new XAttribute("name", "poisonDmgDone")));
			if (this.fireDmgDone != null) xml.Add(this.fireDmgDone.ToXml(name: "fireDmgDone")); else xml.Add(new XElement("Null", new XAttribute("name", "fireDmgDone")));
			if (this.damageTaken != null) xml.Add(this.damageTaken.ToXml(name: "damageTaken")); else xml.Add(new XElement("Null", new XAttribute("name", "damageTaken")));
			if (this.magDamageTaken != null) xml.Add(this.magDamageTaken.ToXml(name: "magDamageTaken")); else xml.Add(new XElement("Null", new XAttribute("name", "magDamageTaken")));
			if (this.physDamageTaken != null) xml.Add(this.physDamageTaken.ToXml(name: "physDamageTaken")); else xml.Add(new XElement("Null", new XAttribute("name", "physDamageTaken")));
			if (this.conditionDmgTaken != null) xml.Add(this.conditionDmgTaken.ToXml(name: "conditionDmgTaken")); else xml.Add(new XElement("Null", new XAttribute("name", "conditionDmgTaken")));
			if (this.poisonDmgTaken != null) xml.Add(this.poisonDmgTaken.ToXml(name: "poisonDmgTaken")); else xml.Add(new XElement("Null", new XAttribute("name", "poisonDmgTaken")));
			if (this.fireDmgTaken != null) xml.Add(this.fireDmgTaken.ToXml(name: "fireDmgTaken")); else xml.Add(new XElement("Null", new XAttribute("name", "fireDmgTaken")));
			if (this.amountHealed != null) xml.Add(this.amountHealed.ToXml(name: "amountHealed")); else xml.Add(new XElement("Null", new XAttribute("name", "amountHealed")));
			if (this.manaGained != null) xml.Add(this.manaGained.ToXml(name: "manaGained")); else xml.Add(new XElement("Null", new XAttribute("name", "manaGained")));
			if (this.masteryProcs != null) xml.Add(this.masteryProcs.ToXml(name: "masteryProcs")); else xml.Add(new XElement("Null", new XAttribute("name", "masteryProcs")));
			if (this.inanimateObjectDmg != null) xml.Add(this.inanimateObjectDmg.ToXml(name: "inanimateObjectDmg")); else xml.Add(new XElement("Null", new XAttribute("name", "inanimateObjectDmg")));
			if (this.attacksMissed != null) xml.Add(this.attacksMissed.ToXml(name: "attacksMissed")); else xml.Add(new XElement("Null", new XAttribute("name", "attacksMissed")));
			if (this.attacksDodged != null) xml.Add(this.attacksDodged.ToXml(name: "attacksDodged")); else xml.Add(new XElement("Null", new XAttribute("name", "attacksDodged")));
			if (this.criticalHits != null) xml.Add(this.criticalHits.ToXml(name: "criticalHits")); else xml.Add(new XElement("Null", new XAttribute("name", "criticalHits")));
			if (this.cheatedDeath != null) xml.Add(this.cheatedDeath.ToXml(name: "cheatedDeath")); else xml.Add(new XElement("Null", new XAttribute("name", "cheatedDeath")));
			if (this.abilityManaUsed != null) xml.Add(this.abilityManaUsed.ToXml(name: "abilityManaUsed")); else xml.Add(new XElement("Null", new XAttribute("name", "abilityManaUsed")));
			if (this.abilityStaUsed != null) xml.Add(this.abilityStaUsed.ToXml(name: "abilityStaUsed")); else xml.Add(new XElement("Null", new XAttribute("name", "abilityStaUsed")));
			if (this.magicMissileDestroyCount != null) xml.Add(this.magicMissileDestroyCount.ToXml(name: "magicMissileDestroyCount")); else xml.Add(new XElement("Null", new XAttribute("name", "magicMissileDestroyCount")));
			if (this.godVandalCount != null) xml.Add(this.godVandalCount.ToXml(name: "godVandalCount")); else xml.Add(new XElement("Null", new XAttribute("name", "godVandalCount")));
			if (this.shamrocks != null) xml.Add(this.shamrocks.ToXml(name: "shamrocks")); else xml.Add(new XElement("Null", new XAttribute("name", "shamrocks")));
			return xml;
		}

		/// <summary>
		/// Walks the direct child elements and dispatches on the name attribute, skipping elements
		/// that have none. Unknown names fall to the default case, so the unlock elements written
		/// by ToXml are ignored here and read by FromXml. Fields missing from the XML keep their
		/// current values.
		/// </summary>
		public virtual void FromAutoXml(XElement xml)
		{
			foreach (var node in xml.Elements())
			{
				var name = node.GetNameAttribute();
				if (String.IsNullOrEmpty(name)) continue;

				switch (name)
				{
					// The loaded flag is overwritten by Load afterwards, so in that path the saved
					// value has no lasting effect.
					case "countsTowardsGlobal":
						// The element name, not the attribute, marks a null: any element named
						// "null", in any letter case, resets the field instead of parsing it.
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.countsTowardsGlobal = false.FromXml(node);
						else
							this.countsTowardsGlobal = false;
						break;
					case "turnCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.turnCount = 0.FromXml(node);
						else
							this.turnCount = 0;
						break;
					case "tilesMoved":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.tilesMoved = 0.FromXml(node);
						else
							this.tilesMoved = 0;
						break;
					case "cratefish":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.cratefish = 0.FromXml(node);
						else
							this.cratefish = 0;
						break;
					case "yarnBalls":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.yarnBalls = 0.FromXml(node);
						else
							this.yarnBalls = 0;
						break;
					case "experience":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.experience = 0.FromXml(node);
						else
							this.experience = 0;
						break;
					case "formPoints":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.formPoints = 0.FromXml(node);
						else
							this.formPoints = 0;
						break;
					case "levelsGained":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.levelsGained = 0.FromXml(node);
						else
							this.levelsGained = 0;
						break;
					// A Null element leaves this dictionary null. FromXml repairs that through
					// CreateCollections, but a caller using FromAutoXml alone would keep the null
					// and later increments on this key would fail.
					case "formEquippedTurns":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.formEquippedTurns = new Dictionary<string, int>().FromXml(node);
						else
							this.formEquippedTurns = null;
						break;
					case "droppedItemRarities":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.droppedItemRarities = new Dictionary<ItemRarity, int>().FromXml(node);
						else
							this.droppedItemRarities = null;
						break;
					case "droppedItemCategories":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.droppedItemCategories = new Dictionary<string, int>().FromXml(node);
						else
							this.droppedItemCategories = null;
						break;
					case "consumablesUsed":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.consumablesUsed = 0.FromXml(node);
						else
							this.consumablesUsed = 0;
						break;
					case "consumableTypesUsed":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.consumableTypesUsed = new Dictionary<string, int>().FromXml(node);
						else
							this.consumableTypesUsed = null;
						break;
					case "doorsOpened":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.doorsOpened = 0.FromXml(node);
						else
							this.doorsOpened = 0;
						break;
					case "diedCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.diedCount = 0.FromXml(node);
						else
							this.diedCount = 0;
						break;
					case "depossessCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.depossessCount = 0.FromXml(node);
						else
							this.depossessCount = 0;
						break;
					case "possessCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.possessCount = 0.FromXml(node);
						else
							this.possessCount = 0;
						break;
					case "summonCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.summonCount = 0.FromXml(node);
						else
							this.summonCount = 0;
						break;
					case "minionCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.minionCount = 0.FromXml(node);
						else
							this.minionCount = 0;
						break;
					case "trapsSprung":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.trapsSprung = 0.FromXml(node);
						else
							this.trapsSprung = 0;
						break;
					case "itemsBought":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.itemsBought = 0.FromXml(node);
						else
							this.itemsBought = 0;
						break;
					case "upgradesBought":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.upgradesBought = 0.FromXml(node);
						else
							this.upgradesBought = 0;
						break;
					case "itemsDropped":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.itemsDropped = 0.FromXml(node);
						else
							this.itemsDropped = 0;
						break;
					case "unidentifiedItemsDropped":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.unidentifiedItemsDropped = 0.FromXml(node);
						else
							this.unidentifiedItemsDropped = 0;
						break;
					case "monstersKilled":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.monstersKilled = 0.FromXml(node);
						else
							this.monstersKilled = 0;
						break;
					case "monsterTypesKilled":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.monsterTypesKilled = new Dictionary<string, int>().FromXml(node);
						else
							this.monsterTypesKilled = null;
						break;
					case "itemsUncursed":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.itemsUncursed = 0.FromXml(node);
						else
							this.itemsUncursed = 0;
						break;
					case "itemsBlessed":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.itemsBlessed = 0.FromXml(node);
						else
							this.itemsBlessed = 0;
						break;
					case "itemsIdentified":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.itemsIdentified = 0.FromXml(node);
						else
							this.itemsIdentified = 0;
						break;
					case "cutscenesSkipped":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.cutscenesSkipped = 0.FromXml(node);
						else
							this.cutscenesSkipped = 0;
						break;
					case "identifySpent":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.identifySpent = 0.FromXml(node);
						else
							this.identifySpent = 0;
						break;
					case "uncurseSpent":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.uncurseSpent = 0.FromXml(node);
						else
							this.uncurseSpent = 0;
						break;
					case "containersOpened":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.containersOpened = 0.FromXml(node);
						else
							this.containersOpened = 0;
						break;
					case "containerTypesOpened":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.containerTypesOpened = new Dictionary<string, int>().FromXml(node);
						else
							this.containerTypesOpened = null;
						break;
					case "itemsSmashed":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.itemsSmashed = 0.FromXml(node);
						else
							this.itemsSmashed = 0;
						break;
					case "itemTypesSmashed":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.itemTypesSmashed = new Dictionary<string, int>().FromXml(node);
						else
							this.itemTypesSmashed = null;
						break;
					case "altarsUsed":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.altarsUsed = 0.FromXml(node);
						else
							this.altarsUsed = 0;
						break;
					case "cursesCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.cursesCount = 0.FromXml(node);
						else
							this.cursesCount = 0;
						break;
					case "favorsCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.favorsCount = 0.FromXml(node);
						else
							this.favorsCount = 0;
						break;
					case "minorBlessingCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.minorBlessingCount = 0.FromXml(node);
						else
							this.minorBlessingCount = 0;
						break;
					case "majorBlessingCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.majorBlessingCount = 0.FromXml(node);
						else
							this.majorBlessingCount = 0;
						break;
					case "shrinesVandalized":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.shrinesVandalized = 0.FromXml(node);
						else
							this.shrinesVandalized = 0;
						break;
					case "pretendSmithCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.pretendSmithCount = 0.FromXml(node);
						else
							this.pretendSmithCount = 0;
						break;
					case "luckyDrops":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.luckyDrops = 0.FromXml(node);
						else
							this.luckyDrops = 0;
						break;
					case "luckyMultiplier":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.luckyMultiplier = 0.FromXml(node);
						else
							this.luckyMultiplier = 0;
						break;
					case "turnsPassed":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.turnsPassed = 0.FromXml(node);
						else
							this.turnsPassed = 0;
						break;
					case "manaSpent":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.manaSpent = 0.FromXml(node);
						else
							this.manaSpent = 0;
						break;
					case "staminaSpent":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.staminaSpent = 0.FromXml(node);
						else
							this.staminaSpent = 0;
						break;
					case "damageDone":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.damageDone = 0.FromXml(node);
						else
							this.damageDone = 0;
						break;
					case "magDamageDone":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.magDamageDone = 0.FromXml(node);
						else
							this.magDamageDone = 0;
						break;
					case "physDamageDone":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.physDamageDone = 0.FromXml(node);
						else
							this.physDamageDone = 0;
						break;
					case "conditionDmgDone":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.conditionDmgDone = 0.FromXml(node);
						else
							this.conditionDmgDone = 0;
						break;
					case "poisonDmgDone":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.poisonDmgDone = 0.FromXml(node);
						else
							this.poisonDmgDone = 0;
						break;
					case "fireDmgDone":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.fireDmgDone = 0.FromXml(node);
						else
							this.fireDmgDone = 0;
						break;
					case "damageTaken":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.damageTaken = 0.FromXml(node);
						else
							this.damageTaken = 0;
						break;
					case "magDamageTaken":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.magDamageTaken = 0.FromXml(node);
						else
							this.magDamageTaken = 0;
						break;
					case "physDamageTaken":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.physDamageTaken = 0.FromXml(node);
						else
							this.physDamageTaken = 0;
						break;
					case "conditionDmgTaken":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.conditionDmgTaken = 0.FromXml(node);
						else
							this.conditionDmgTaken = 0;
						break;
					case "poisonDmgTaken":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.poisonDmgTaken = 0.FromXml(node);
						else
							this.poisonDmgTaken = 0;
						break;
					case "fireDmgTaken":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.fireDmgTaken = 0.FromXml(node);
						else
							this.fireDmgTaken = 0;
						break;
					case "amountHealed":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.amountHealed = 0.FromXml(node);
						else
							this.amountHealed = 0;
						break;
					case "manaGained":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.manaGained = 0.FromXml(node);
						else
							this.manaGained = 0;
						break;
					case "masteryProcs":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.masteryProcs = 0.FromXml(node);
						else
							this.masteryProcs = 0;
						break;
					case "inanimateObjectDmg":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.inanimateObjectDmg = 0.FromXml(node);
						else
							this.inanimateObjectDmg = 0;
						break;
					case "attacksMissed":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.attacksMissed = 0.FromXml(node);
						else
							this.attacksMissed = 0;
						break;
					case "attacksDodged":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.attacksDodged = 0.FromXml(node);
						else
							this.attacksDodged = 0;
						break;
					case "criticalHits":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.criticalHits = 0.FromXml(node);
						else
							this.criticalHits = 0;
						break;
					case "cheatedDeath":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.cheatedDeath = 0.FromXml(node);
						else
							this.cheatedDeath = 0;
						break;
					case "abilityManaUsed":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.abilityManaUsed = new Dictionary<string, int>().FromXml(node);
						else
							this.abilityManaUsed = null;
						break;
					case "abilityStaUsed":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.abilityStaUsed = new Dictionary<string, int>().FromXml(node);
						else
							this.abilityStaUsed = null;
						break;
					case "magicMissileDestroyCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.magicMissileDestroyCount = 0.FromXml(node);
						else
							this.magicMissileDestroyCount = 0;
						break;
					case "godVandalCount":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.godVandalCount = new Dictionary<string, int>().FromXml(node);
						else
							this.godVandalCount = null;
						break;
					case "shamrocks":
						if (node.Name.ToString().ToLowerInvariant() != "null")
							this.shamrocks = 0.FromXml(node);
						else
							this.shamrocks = 0;
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Builds a new element each time and adds the name attribute only if AddNameTo is given
		/// one; the counters are appended by ToAutoXml.
		/// </summary>
		public XElement ToXml(string name = null)
		{
			var xml = new XElement("Statistics");
			XmlHelper.AddNameTo(xml, name);

			//	Only the global totals keep the unlocks
			if ((object)this == (object)Engine.TotalsStats)
			{
				xml.Add(IntegralToXml.ToXml(this.merchantAggro, "merchantAggro"));
				xml.Add(IEnumerableToXml.ToXml((IEnumerable)this.unlockedRetroModes, "unlockedRetroModes"));
				xml.Add(IEnumerableToXml.ToXml((IEnumerable)this.unlockedThemes, "unlockedThemes"));
			}

			return this.ToAutoXml(xml);
		}

		/// <summary>
		/// Order matters: the auto fields load first, then the unlock data, and CreateCollections
		/// runs last so any collection loaded as null is replaced before use.
		/// </summary>
		public Statistics FromXml(XElement xml)
		{
			this.FromAutoXml(xml);
			// Read for every record, and false when the element is absent, which is the case for
			// records other than the totals.
			this.merchantAggro = XElementToIntegral.ToBool(XmlExtensions.ElementByName(xml, "merchantAggro"), false);

			XElement node = XmlExtensions.ElementByName(xml, "unlockedRetroModes");
			if (node != null)
			{
				// The saved list is rebuilt by walking allRetroModes, so unknown names and
				// duplicates are dropped and the order follows that list. For example, saved
				// ["EGA", "GB", "X", "GB"] becomes ["GB", "EGA"]. With no element, the list set up
				// by the constructor is kept.
				var xmlList = (List<string>)XElementToICollection.FromXml<string>((ICollection<string>)new List<string>(), node);
				this.unlockedRetroModes = new List<string>();
				foreach (var str in allRetroModes)
					if (xmlList.Contains(str))
						this.unlockedRetroModes.Add(str);
			}

			node = XmlExtensions.ElementByName(xml, "unlockedThemes");
			// Themes are taken exactly as saved; when the element is absent, the current list is
			// kept.
			if (node != null)
				this.unlockedThemes = (List<string>)XElementToICollection.FromXml<string>((ICollection<string>)new List<string>(), node);

			this.CreateCollections();

			return this;
		}

		/// <summary>
		/// Same as FromXml, returning the filled record typed as object.
		/// </summary>
		public object FillFromXml(XElement xml)
		{
			return this.FromXml(xml);
		}

		/// <summary>
		/// Writes raw deflate data with no header. File.Create truncates an existing file. The
		/// nested usings dispose the deflate stream first, which flushes the compressed data into
		/// the file before it closes.
		/// </summary>
		public static void ToBinary(string file, XElement xml)
		{
			byte[] bytes = xml.GetXDocumentBytes();

			using (var stream = File.Create(file))
			using (var deflateStream = new DeflateStream(stream, CompressionMode.Compress))
				deflateStream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Decompresses the whole document into memory before parsing. The rewind is required
		/// because CopyTo leaves the position at the end, and XDocument.Load would otherwise see no
		/// content.
		/// </summary>
		public Statistics FromBinary(string file)
		{
			using (var stream = File.OpenRead(file))
			using (var deflateStream = new DeflateStream(stream, CompressionMode.Decompress))
			using (var memoryStream = new MemoryStream())
			{
				deflateStream.CopyTo(memoryStream);
				memoryStream.Flush();
				memoryStream.Seek(0, SeekOrigin.Begin);

				return this.FromXml(XDocument.Load(memoryStream).Root);
			}
		}

		/// <summary>
		/// Tries the given file, then the same path with "_tmp" inserted before the extension, and
		/// finally falls back to an empty record, so loading never fails.
		/// </summary>
		public static Statistics Load(string file, bool countsTowardsGlobal)
		{
			Statistics stats = TryLoad(file);
			if (stats == null) stats = TryLoad(PathHelper.InsertBeforeExt(file, "_tmp"));
			if (stats == null) stats = new Statistics(countsTowardsGlobal);

			// The caller's flag always wins over the value stored in the file, so a loaded totals
			// or best record cannot start feeding itself into the global figures just because its
			// file says so.
			stats.countsTowardsGlobal = countsTowardsGlobal;

			return stats;
		}

		/// <summary>
		/// A missing file, or any exception while reading, decompressing or parsing, yields null so
		/// Load moves on to its next fallback.
		/// </summary>
		private static Statistics TryLoad(string file)
		{
			if (File.Exists(file))
			{
				try
				{
					return new Statistics().FromBinary(file);
				}
				catch { }
			}

			return null;
		}

		/// <summary>
		/// A threaded request made while another is still pending is dropped rather than queued. A
		/// non-threaded request first waits for any pending background save and then writes on the
		/// caller's thread.
		/// </summary>
		public static void Save(Statistics stats, string file, bool threaded)
		{
			if (threaded)
			{
				if (isSaving)
					return;

				// Set before the closure is stored. The background thread copes with that gap by
				// sleeping 1 ms while isSaving is true but no action is present yet.
				isSaving = true;

				// The XML is built on the caller's thread before the closure is stored, so the
				// background thread only compresses and writes an already built tree.
				var xml = stats.ToXml();
				lock (saveLock)
				{
					Statistics.saveAction = (Action)(() => SaveStatsFunc(xml, file));
				}
			}
			else
			{
				// Busy-waits until the background thread clears isSaving, so a threaded save in
				// flight completes before this one starts.
				while (isSaving) { }
				SaveStatsFunc(stats.ToXml(), file);
			}
		}

		/// <summary>
		/// Writes the new data to a temporary file first, moves the current file to the "_old"
		/// backup path, moves the temporary file into place, and then moves the backup aside and
		/// queues it for deletion.
		/// </summary>
		private static void SaveStatsFunc(XElement xml, string file)
		{
			var tempBackup = PathHelper.InsertBeforeExt(file, "_old");
			var tempFile = PathHelper.MakeTemporary(file);

			ToBinary(tempFile, xml);
			// File.Move with two arguments throws if the destination exists, so a stale backup is
			// moved to a temporary name and queued for deletion before the current file takes its
			// place.
			if (File.Exists(file))
			{
				if (File.Exists(tempBackup))
				{
					var tempBack2 = PathHelper.MakeTemporary(tempBackup);
					File.Move(tempBackup, tempBack2);
					lock (tempFilesLock)
					{
						tempFiles.Add(tempBack2);
					}
				}

				// Between this move and the next one the target path does not exist, and the
				// previous data are only under the backup path.
				File.Move(file, tempBackup);
			}

			File.Move(tempFile, file);
			// The backup is moved aside and queued rather than deleted directly, so a file that
			// cannot be deleted yet does not stop the save.
			if (File.Exists(tempBackup))
			{
				var tempBack2 = PathHelper.MakeTemporary(tempBackup);
				File.Move(tempBackup, tempBack2);
				lock (tempFilesLock)
				{
					tempFiles.Add(tempBack2);
				}
			}

			lock (tempFilesLock)
			{
				// Iterates backwards so RemoveAt does not shift entries not yet visited. A failed
				// delete leaves its entry queued for a later save or for Stop.
				for (var i = tempFiles.Count - 1; i >= 0; i--)
				{
					try
					{
						File.Delete(tempFiles[i]);
						tempFiles.RemoveAt(i);
					}
					catch { }
				}
			}
		}

		//*******************************************************************************
		//	Purpose:	Static initialization
		//-------------------------------------------------------------------------------

		static Statistics()
		{
			// The complete set of retro modes; unlocking every one of them is what grants the
			// retro achievement.
			allRetroModes = new List<string> { "GB", "EGA", "C64", "Apple II", "Commodore VIC-20", "CGA Mode 4-1 Hi", "CGA Mode 4-1 Lo", "CGA Mode 4-2 Hi", "CGA Mode 4-2 Lo", "CGA Mode 5 Hi", "CGA Mode 5 Lo", "Pen & Paper" };

			//	Set up the thread
			saveLock = new object();
			tempFilesLock = new object();
			tempFiles = new List<string>();
			// Starting the thread in the static constructor means the first use of the class
			// launches it. The loop ends only after Stop sets exitThread.
			thread = new Thread(BackgroundSave);
			// Any culture-sensitive formatting done on the save thread uses the invariant culture
			// rather than the user's locale.
			thread.CurrentCulture = CultureInfo.InvariantCulture;
			thread.Start();
		}

		/// <summary>
		/// Sets the exit flag, waits for the loop to end, then tries to delete each queued leftover
		/// file and clears the list, including entries whose delete failed.
		/// </summary>
		public static void Stop()
		{
			//	Exit thread and wait for it to close
			exitThread = true;
			thread.Join();

			foreach (var tempFile in tempFiles)
			{
				try
				{
					File.Delete(tempFile);
				}
				catch { }
			}
			tempFiles.Clear();
		}

		//*******************************************************************************
		//	Purpose:	Save in background
		//-------------------------------------------------------------------------------

		private static void BackgroundSave()
		{
			// Polls every 10 ms while idle and every 1 ms while a save is flagged but its closure
			// has not been stored yet.
			while (!exitThread)
			{
				if (isSaving)
				{
					Action saveAction = null;
					// The closure is copied under the lock and run outside it, so Save is never
					// blocked on saveLock during file I/O.
					lock (saveLock) saveAction = Statistics.saveAction;

					if (saveAction != null)
					{
						try
						{
							saveAction();
						}
						catch (Exception ex)
						{
							// Failures are logged and not rethrown, so the thread survives a
							// failed save and isSaving is still cleared below.
							Log.WriteLine(LogType.System, "Error trying to thread save stats: " + ex.Message);
							Log.WriteException(LogType.System, ex, true);
						}

						// The action is cleared before isSaving is reset. In the reverse order, a
						// new Save could store its closure in the gap and then have it wiped here.
						lock (saveLock) Statistics.saveAction = null;
						isSaving = false;
					}
					else Thread.Sleep(1);
				}
				else Thread.Sleep(10);
			}
		}
	}
}
