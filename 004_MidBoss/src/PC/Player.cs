using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Masteries;
using MidBoss.GUI;
using MidBoss.Graphics;
using MidBoss.Items;
using MidBoss.Items.LootTables;
using MidBoss.Items.Potions;
using MidBoss.Items.Upgrades;

namespace MidBoss.PC
{
	/// <summary>
	/// The imp's soul: what stays when it changes bodies. It holds the body it is in (Mobile), the forms it learned and
	/// equipped, its experience, items, money, upgrades, flags and statistics, and saves them with the game.
	/// </summary>
	public class Player
	{
		public const string ImpFormName = "Imp";

		/// <summary>
		/// Slots for forms: the body's own form first, then the forms equipped on it.
		/// </summary>
		public const int FormSlots = 4;

		/// <summary>
		/// How many more cratefish each reward of the cratefish king asks for.
		/// </summary>
		public const int CratefishRewardStep = 10;

		private IMobile mobile;
		private long mobileID;
		private readonly List<Form> forms = new List<Form>();
		private readonly Form[] equippedForms = new Form[FormSlots];
		private readonly Dictionary<string, List<string>> cachedFormEquips = new Dictionary<string, List<string>>();
		private readonly List<EquipmentUniqueBonus> uniqueBonuses = new List<EquipmentUniqueBonus>();
		private readonly List<Upgrade> unlockedUpgrades = new List<Upgrade>();
		private List<Ability> appliedAbilities = new List<Ability>();

		public event LearnedFormHandler OnLearnedForm;
		public event LearnedAbilityHandler OnLearnedAbility;
		public event LevelUpHandler OnLevelUp;
		public event EquippedFormsChangeHandler OnEquippedFormsChange;
		public event Action OnStartDepossess;

		public Player()
		{
			Stats = new Statistics(Engine.Settings.CountsTowardsGlobalStats);
			Inventory = new Inventory(this);
			Equipment = new Equipment(this);
			Flags = new HashSet<GameFlags>();
			Lives = Engine.Settings.Lives;
			CanRespawn = Engine.Settings.CanRespawn;
			NextCratefishRewardCount = CratefishRewardStep;
		}

		#region State

		public Statistics Stats { get; private set; }
		public Inventory Inventory { get; private set; }
		public Equipment Equipment { get; private set; }
		public HashSet<GameFlags> Flags { get; private set; }

		public int Floor { get; set; }
		public int Currency { get; set; }
		public int Cratefish { get; set; }
		public int NextCratefishRewardCount { get; private set; }
		public int StatPoints { get; set; }
		public int Lives { get; set; }
		public bool CanRespawn { get; set; }
		public Point RespawnLocation { get; set; }

		/// <summary>
		/// The saved item quickbar, until the game hands it to the quickbar.
		/// </summary>
		public XElement QuickbarXml { get; set; }

		/// <summary>
		/// The body the player is in. Setting a new body makes it the player's, learns its form and applies the
		/// player's abilities to it.
		/// </summary>
		public IMobile Mobile
		{
			get
			{
				if (mobile == null && mobileID != 0 && EntityReferences.Entities != null
					&& EntityReferences.Entities.TryGetValue(mobileID, out IEntity entity))
				{
					mobile = entity as IMobile;
				}
				return mobile;
			}
			set
			{
				Inhabit(value);
			}
		}

		#endregion

		#region Experience

		public int Experience { get; private set; }

		public int Level => Mobile != null ? Math.Max(1, (int)Mobile.Level) : 1;

		public int ExperienceToLevel => ExperienceForLevel(Level);

		/// <summary>
		/// Experience a body of the given level needs to reach the next one.
		/// </summary>
		public static int ExperienceForLevel(int level)
		{
			return (int)Math.Round(10 * Math.Pow(Math.Max(1, level), 1.5));
		}

		/// <summary>
		/// The level a player is expected to have on a floor; scales what the floor's special foes get.
		/// </summary>
		public static int LevelAtFloor(int floor)
		{
			return Math.Max(1, floor * 2);
		}

		/// <summary>
		/// Adds experience; each level gained raises the body's level and gives stat points to spend.
		/// </summary>
		public void GainExperience(int amount, bool cheat = false)
		{
			if (amount <= 0)
				return;

			Experience += amount;
			if (!cheat)
				Stats.IncrementExperience(amount);

			while (Mobile != null && Experience >= ExperienceToLevel)
			{
				Experience -= ExperienceToLevel;
				Mobile.Level.BaseValue += 1;
				StatPoints += Entities.Mobile.MetaStatsPerHazard;
				Stats.IncrementLevelsGained(1);
				OnLevelUp?.Invoke(this);
			}
		}

		/// <summary>
		/// Rewards a kill: experience grows with the victim's level, and the current form gains form points.
		/// </summary>
		public void GainExperienceFrom(IMobile victim, double multiplier)
		{
			int level = Math.Max(1, (int)victim.Level);
			GainExperience((int)Math.Round(Math.Pow(level, 1.5) * multiplier));
			GainFormExp((int)Math.Round(level * multiplier));
		}

		/// <summary>
		/// Adds form points to the current form; every ExpToLevel points teach it its next ability.
		/// </summary>
		public void GainFormExp(int amount, bool cheat = false)
		{
			var form = CurrentForm;
			if (form == null || amount <= 0 || form.Locked || form.Mastered)
				return;

			form.Experience += amount;
			if (!cheat)
				Stats.IncrementFormPoints(amount);

			Ability next;
			while ((next = form.GetNextAbility()) != null && form.Experience >= form.ExpToLevel)
			{
				form.Experience -= form.ExpToLevel;
				LearnAbility(form, next);
			}

			if (form.Mastered)
				form.Experience = 0;
		}

		#endregion

		#region Forms

		public IEnumerable<Form> Forms => forms;

		public IReadOnlyList<Form> EquippedForms => equippedForms;

		/// <summary>
		/// The forms last equipped on each kind of body, by form name.
		/// </summary>
		public Dictionary<string, List<string>> CachedFormEquips => cachedFormEquips;

		public Form CurrentForm => Mobile == null ? null : GetForm(Mobile.FormName);

		public Form GetForm(string formName)
		{
			return forms.FirstOrDefault(f => f.FormName == formName);
		}

		public Form GetFormByDisplayName(string displayName)
		{
			return forms.FirstOrDefault(f => f.DisplayName == displayName);
		}

		public bool HasForm(string formName)
		{
			return GetForm(formName) != null;
		}

		/// <summary>
		/// Learns the form of a creature; a creature with a free first ability teaches it at once.
		/// </summary>
		public Form LearnForm(IMobile creature)
		{
			var form = GetForm(creature.FormName);
			if (form != null)
				return form;

			IMobile template;
			try
			{
				template = (IMobile)Spawner.InstanceEntity(creature.FormName);
			}
			catch (Exception e)
			{
				Log.WriteLine(LogType.Warning, "Could not create a template of form " + creature.FormName + ", using the creature itself: " + e.Message);
				template = creature;
			}

			form = new Form(template);
			forms.Add(form);
			OnLearnedForm?.Invoke(this, form);

			if (form.FreeFirstAbility && !form.Locked)
			{
				var first = form.GetNextAbility();
				if (first != null)
					LearnAbility(form, first);
			}

			return form;
		}

		/// <summary>
		/// Teaches a form an ability, even one that form points cannot teach.
		/// </summary>
		public bool LearnAbilityOnForm(string formName, Ability ability)
		{
			var form = GetForm(formName);
			if (form == null)
			{
				Log.WriteLine(LogType.Warning, "Cannot teach " + ability.InternalName + " to unknown form " + formName);
				return false;
			}
			return LearnAbility(form, ability);
		}

		private bool LearnAbility(Form form, Ability ability)
		{
			var learned = form.Learn(ability);
			if (learned == null)
				return false;

			// A new ability of a creature takes the first free slot; the imp's are placed by the game.
			if (!learned.Innate && form.FormName != ImpFormName)
			{
				int free = Array.IndexOf(form.EquippedAbilities, null);
				if (free >= 0)
					form.Equip(free, learned.InternalName);
			}

			RefreshAbilities();
			OnLearnedAbility?.Invoke(this, form, learned);
			return true;
		}

		/// <summary>
		/// Puts an ability of a form in one of its slots, or empties the slot when internalName is null.
		/// </summary>
		public bool FormEquipAbility(Form form, int slot, string internalName, bool notify)
		{
			if (form == null || !form.Equip(slot, internalName))
				return false;

			RefreshAbilities();
			if (notify)
				OnEquippedFormsChange?.Invoke(this);
			return true;
		}

		/// <summary>
		/// Equips a form in a slot of the current body (slot 0 is the body's own form).
		/// </summary>
		public void SetEquippedForm(int index, Form form)
		{
			if (index <= 0 || index >= FormSlots)
				return;

			for (int i = 1; i < FormSlots; i++)
			{
				if (i != index && form != null && equippedForms[i] == form)
					equippedForms[i] = null;
			}
			equippedForms[index] = form;

			ApplyEquippedForms();
		}

		/// <summary>
		/// The forms last equipped on a kind of body, slot by slot; a creature's body always carries the imp.
		/// </summary>
		public IEnumerable<Form> GetCachedFormEquips(string formName)
		{
			var list = new Form[FormSlots];
			list[0] = GetForm(formName);
			if (cachedFormEquips.TryGetValue(formName, out List<string> names))
			{
				for (int i = 1; i < FormSlots && i < names.Count; i++)
				{
					list[i] = names[i] == null ? null : GetForm(names[i]);
				}
			}
			if (formName != ImpFormName)
			{
				list[1] = GetForm(ImpFormName);
				list[3] = null;
			}
			return list;
		}

		/// <summary>
		/// Tints a body by the creature colours of the forms equipped on it; untinted when none is.
		/// </summary>
		public static void SetMobileColor(IMobile mobile, IEnumerable<Form> equipped)
		{
			var colors = equipped.Skip(1)
				.Where(f => f != null && f.FormName != mobile.FormName && f.TypeColor != Color.Transparent)
				.Select(f => f.TypeColor)
				.ToList();
			mobile.Color = colors.Count == 0 ? Engine.Palette.DefaultColor : GetPaletteColor(colors);
		}

		/// <summary>
		/// A palette colour that tints a sprite's three channels towards the mean of the given colours.
		/// </summary>
		public static Color GetPaletteColor(List<Color> colors)
		{
			var used = colors.Where(c => c != Color.Transparent).ToList();
			if (used.Count == 0)
				return Engine.Palette.DefaultColor;

			var mean = new Color(
				(int)used.Average(c => c.R),
				(int)used.Average(c => c.G),
				(int)used.Average(c => c.B));
			return Engine.Palette.GetPaletteColor(Color.Red.Mix(mean, 0.25f), Color.Lime.Mix(mean, 0.5f), Color.Blue.Mix(mean, 0.5f));
		}

		#endregion

		#region Bodies

		/// <summary>
		/// Moves into a new body, keeping everything the imp owns.
		/// </summary>
		public void Possess(IMobile target)
		{
			var old = Mobile;

			// The soul keeps its level and the attribute points it spent: the new body takes them on and is healed
			// whole, as the possess window shows (the imp's attributes times the creature's multipliers, "Heal 100%").
			target.Level.BaseValue = old.Level.BaseValue;
			target.Violence.BaseValue = old.Violence.BaseValue;
			target.Cruelty.BaseValue = old.Cruelty.BaseValue;
			target.Relentlessness.BaseValue = old.Relentlessness.BaseValue;
			target.Adamancy.BaseValue = old.Adamancy.BaseValue;
			target.Health.Current = target.Health.Max;

			Mobile = target;
		}

		/// <summary>
		/// Asks the game to start a depossession (it shows the form choice first).
		/// </summary>
		public void StartDepossess()
		{
			OnStartDepossess?.Invoke();
		}

		/// <summary>
		/// An extra life from a container.
		/// </summary>
		public void Add1UP(IEntity source)
		{
			if (Lives < 0)
				return;

			Lives += 1;
			GameLog.Write(Engine.Colors.BeneficialLog, "You found an extra life!");
			new ExtraLifeEmitter(source).Start();
		}

		private void Inhabit(IMobile value)
		{
			var old = mobile;
			bool newBody = value == null || value.ID != mobileID;

			if (old != null && old != value)
				old.Release();

			mobile = value;
			mobileID = value != null ? value.ID : 0;
			if (value == null)
			{
				appliedAbilities = new List<Ability>();
				return;
			}

			value.Control();
			var form = LearnForm(value);

			if (newBody)
			{
				var cached = GetCachedFormEquips(form.FormName).ToArray();
				for (int i = 0; i < FormSlots; i++)
				{
					equippedForms[i] = cached[i];
				}
			}
			equippedForms[0] = form;

			// The body's own passives were applied when it spawned; the player's abilities decide them now.
			foreach (var ability in value.Abilities)
			{
				ability.Unequip(value);
			}
			appliedAbilities = new List<Ability>();

			ApplyEquippedForms();
		}

		private void ApplyEquippedForms()
		{
			var body = Mobile;
			if (body != null && body.FormName == ImpFormName)
			{
				var sources = equippedForms.Where(f => f != null && (f.FormName == ImpFormName || f.Mastered)).ToList();
				if (sources.Count > 0)
				{
					body.Strength.BaseMultiplier = sources.Max(f => f.StrengthMultiplier);
					body.Power.BaseMultiplier = sources.Max(f => f.PowerMultiplier);
					body.Focus.BaseMultiplier = sources.Max(f => f.FocusMultiplier);
					body.Force.BaseMultiplier = sources.Max(f => f.ForceMultiplier);
					body.Toughness.BaseMultiplier = sources.Max(f => f.ToughnessMultiplier);
					body.Resistance.BaseMultiplier = sources.Max(f => f.ResistanceMultiplier);
					body.Constitution.BaseMultiplier = sources.Max(f => f.ConstitutionMultiplier);
					body.Endurance.BaseMultiplier = sources.Max(f => f.EnduranceMultiplier);
					body.Spirit.BaseMultiplier = sources.Max(f => f.SpiritMultiplier);
				}
				SetMobileColor(body, equippedForms);
			}

			RefreshAbilities();
			OnEquippedFormsChange?.Invoke(this);
		}

		#endregion

		#region Abilities

		/// <summary>
		/// The abilities the player can use now: the imp's own (possess, depossess...) in any body, the innate ones
		/// of the current body, those equipped in the equipped forms, and those of equipped items.
		/// </summary>
		public IEnumerable<Ability> ActiveAbilities
		{
			get
			{
				var result = new List<Ability>();
				void Add(Ability ability)
				{
					if (ability != null && !result.Contains(ability))
						result.Add(ability);
				}

				var imp = GetForm(ImpFormName);
				if (imp != null)
				{
					foreach (var ability in imp.KnownAbilities.Where(a => a.AlwaysKnown))
						Add(ability);
				}

				var current = CurrentForm;
				if (current != null)
				{
					foreach (var ability in current.InnateAbilities)
						Add(ability);
				}

				bool allInnates = Engine.Settings.AllInnatesAsImp && current != null && current.FormName == ImpFormName;
				foreach (var form in equippedForms.Where(f => f != null))
				{
					foreach (var ability in form.EquippedAbilities)
						Add(ability);
					if (allInnates)
					{
						foreach (var ability in form.InnateAbilities)
							Add(ability);
					}
				}

				foreach (var item in EquippedItems)
				{
					foreach (var ability in item.Abilities)
						Add(ability);
				}

				return result;
			}
		}

		public IEnumerable<Ability> TargetedAbilities => ActiveAbilities.Where(a => a.Targeted);

		public IEnumerable<Ability> PassiveAbilities => ActiveAbilities.Where(a => a.Passive);

		/// <summary>
		/// Every ability the player knows in any form, and those of equipped items.
		/// </summary>
		public IEnumerable<Ability> AllAbilities => forms.SelectMany(f => f.KnownAbilities)
			.Concat(EquippedItems.SelectMany(i => i.Abilities))
			.Distinct();

		public IEnumerable<Ability> GetAbilities()
		{
			return ActiveAbilities;
		}

		/// <summary>
		/// Called after the equipment changed, with the abilities active before the change: equips what is new,
		/// unequips what is gone, and tells the abilities about the items.
		/// </summary>
		public void EquipmentChanged(IEnumerable<Ability> previousAbilities)
		{
			ApplyAbilities(previousAbilities.ToList());

			if (Mobile != null)
			{
				foreach (var ability in appliedAbilities)
					ability.OnEquippedItemsChanged(Equipment, Mobile);
			}
		}

		/// <summary>
		/// A toggled status effect ended: switch its ability off.
		/// </summary>
		public void ToggleEnded(string name)
		{
			foreach (var ability in ActiveAbilities)
			{
				if (ability.InternalName == name && ability.ToggledOn)
					ability.ToggleState(true);
			}
		}

		private void RefreshAbilities()
		{
			ApplyAbilities(appliedAbilities);
		}

		private void ApplyAbilities(List<Ability> before)
		{
			var body = Mobile;
			var now = ActiveAbilities.ToList();
			if (body == null)
			{
				appliedAbilities = now;
				return;
			}

			foreach (var ability in before.Where(a => !now.Contains(a)))
				ability.Unequip(body);

			foreach (var ability in now)
			{
				ability.Owner = body;
				if (!before.Contains(ability))
					ability.Equip(body);
			}

			bool changed = before.Count != now.Count || before.Any(a => !now.Contains(a));
			appliedAbilities = now;
			if (changed)
			{
				foreach (var ability in now)
					ability.OnEquippedAbilitiesChanged(now, body);
			}
		}

		#endregion

		#region Items

		private IEnumerable<IEquippable> EquippedItems => Equipment.OfType<IEquippable>().Distinct();

		/// <summary>
		/// Masteries the active abilities give.
		/// </summary>
		public IEnumerable<ItemMastery> Masteries => ActiveAbilities.SelectMany(a => a.Masteries).Distinct();

		/// <summary>
		/// Masteries in effect: those of the abilities and those of equipped items.
		/// </summary>
		public IEnumerable<ItemMastery> ActiveMasteries => Masteries.Concat(EquippedItems.SelectMany(i => i.Masteries)).Distinct();

		/// <summary>
		/// The on-hit effects of the equipped items.
		/// </summary>
		public IEnumerable<EquipmentAttackProcBonus.ProcInfo> AttackProcs
		{
			get
			{
				foreach (var item in EquippedItems)
				{
					foreach (var bonus in item.Bonuses.OfType<EquipmentAttackProcBonus>())
					{
						if (EquipmentAttackProcBonus.Procs.TryGetValue(bonus.ProcName, out var info))
							yield return info;
					}
				}
			}
		}

		/// <summary>
		/// Mimisbrunnr shows what is unidentified.
		/// </summary>
		public bool Appraisal => HasUniqueBonus(UniqueBonusType.Mimisbrunnr)
			|| (Mobile != null && Mobile.Buffs != null && Mobile.Buffs.Contains(Entities.StatusEffects.Mimisbrunnr.BuffName));

		public bool PotionsStack => Flags.Contains(GameFlags.PotionPouch);

		public bool TomesStack => Flags.Contains(GameFlags.PocketLibrary);

		public void AddUniqueBonus(EquipmentUniqueBonus bonus)
		{
			if (!uniqueBonuses.Contains(bonus))
				uniqueBonuses.Add(bonus);
		}

		public void RemoveUniqueBonus(EquipmentUniqueBonus bonus)
		{
			uniqueBonuses.Remove(bonus);
		}

		public bool HasUniqueBonus(UniqueBonusType type)
		{
			return GetUniqueBonus(type) != null;
		}

		public EquipmentUniqueBonus GetUniqueBonus(UniqueBonusType type)
		{
			return uniqueBonuses.FirstOrDefault(b => b.UniqueType == type);
		}

		/// <summary>
		/// Reveals an item: every bonus of equipment, or the kind of a potion.
		/// </summary>
		public void Identify(IItem item)
		{
			if (item is IEquippable equippable)
			{
				foreach (var bonus in equippable.Bonuses)
					bonus.Unidentified = false;
			}
			else if (item is BasePotion potion && potion.PotionType != PotionType.Custom)
			{
				Engine.KnownPotions[potion.PotionType] = true;
			}
			Stats.IncrementItemsIdentified(1);
		}

		/// <summary>
		/// Lifts every curse of an item, taking the cursed modifiers off the body when it is worn. Unless
		/// immediate, the blessing is heard.
		/// </summary>
		public void Uncurse(IItem item, bool immediate = true)
		{
			if (!(item is IEquippable equippable))
				return;

			bool worn = Equipment.Contains(item);
			foreach (var bonus in equippable.Bonuses.ToList())
			{
				if (bonus.Curse != CurseSeverity.None)
					bonus.SetCurse(CurseSeverity.None, Mobile, worn);
			}
			Stats.IncrementItemsUncursed(1);

			if (!immediate)
				Resources.GetSound("sound_blessing")?.Play();
		}

		#endregion

		#region Upgrades

		public IEnumerable<Upgrade> UnlockedUpgrades => unlockedUpgrades;

		/// <summary>
		/// Upgrades the merchant can sell now.
		/// </summary>
		public IEnumerable<Upgrade> AvailableUpgrades => Upgrade.Upgrades.Values
			.Where(u => u.ForSale && !unlockedUpgrades.Contains(u) && u.IsAvailable(this));

		public void UnlockUpgrade(Upgrade upgrade, bool silent = false)
		{
			if (upgrade == null || unlockedUpgrades.Contains(upgrade))
				return;

			unlockedUpgrades.Add(upgrade);
			upgrade.Activate(this);

			if (!silent)
			{
				Stats.IncrementUpgradesBought(1);
				GameLog.Write(Engine.Colors.BeneficialLog, "Unlocked the " + upgrade.DisplayName + ".");
			}
		}

		/// <summary>
		/// Gives the unlocked upgrades their effect again (a new game window after loading).
		/// </summary>
		public void ActivateUpgrades()
		{
			foreach (var upgrade in unlockedUpgrades)
				upgrade.Activate(this);
		}

		#endregion

		#region Cratefish

		public bool HasCratefishRewards => Cratefish >= NextCratefishRewardCount;

		/// <summary>
		/// The cratefish king's gifts for every reward earned since the last: equipment and a potion each.
		/// </summary>
		public IEnumerable<IItem> GetCratefishRewards()
		{
			var rewards = new List<IItem>();
			var random = new Random(unchecked(Engine.Seed * 31 + NextCratefishRewardCount));
			int hazard = LevelAtFloor(Floor);

			while (HasCratefishRewards)
			{
				var equipment = Loot.Generate(random, new RareEquipmentTable(), 1.0, hazard);
				if (equipment != null)
					rewards.Add(equipment);
				var potion = Loot.Generate(random, new BeneficialPotionTable(), 1.0, hazard);
				if (potion != null)
					rewards.Add(potion);
				NextCratefishRewardCount += CratefishRewardStep;
			}
			return rewards;
		}

		#endregion

		#region Saving

		public XElement ToXml()
		{
			var xml = new XElement("Player");
			xml.Add(new XAttribute("floor", Floor));
			xml.Add(new XAttribute("experience", Experience));
			xml.Add(new XAttribute("statPoints", StatPoints));
			xml.Add(new XAttribute("currency", Currency));
			xml.Add(new XAttribute("cratefish", Cratefish));
			xml.Add(new XAttribute("nextCratefishReward", NextCratefishRewardCount));
			xml.Add(new XAttribute("lives", Lives));
			xml.Add(new XAttribute("canRespawn", CanRespawn));
			xml.Add(new XAttribute("mobile", mobile != null ? mobile.ID : mobileID));
			xml.Add(new XElement("RespawnLocation", new XAttribute("x", RespawnLocation.X), new XAttribute("y", RespawnLocation.Y)));
			xml.Add(new XElement("Flags", Flags.Select(f => new XElement("Flag", f.ToString()))));
			xml.Add(new XElement("Forms", forms.Select(f => f.ToXml())));
			xml.Add(new XElement("EquippedForms", equippedForms.Select((f, i) => f == null ? null : new XElement("Slot", new XAttribute("index", i), f.FormName))));
			xml.Add(new XElement("CachedFormEquips", cachedFormEquips.Select(kvp => new XElement("Cache", new XAttribute("form", kvp.Key),
				kvp.Value.Select((name, i) => name == null ? null : new XElement("Slot", new XAttribute("index", i), name))))));
			xml.Add(new XElement("Upgrades", unlockedUpgrades.Select(u => new XElement("Upgrade", u.Name))));
			xml.Add(Stats.ToXml("stats"));
			xml.Add(Inventory.ToXml("inventory"));
			xml.Add(Equipment.ToXml("equipment"));

			var quickbar = Engine.GUI != null ? Engine.GUI.Widgets.OfType<ItemQuickbar>().FirstOrDefault() : null;
			if (quickbar != null)
				quickbar.SaveToXml(xml);
			else if (QuickbarXml != null && QuickbarXml.Element("Quickbar") != null)
				xml.Add(new XElement(QuickbarXml.Element("Quickbar")));

			return xml;
		}

		public Player FromXml(XElement xml)
		{
			Floor = (int?)xml.Attribute("floor") ?? 0;
			Experience = (int?)xml.Attribute("experience") ?? 0;
			StatPoints = (int?)xml.Attribute("statPoints") ?? 0;
			Currency = (int?)xml.Attribute("currency") ?? 0;
			Cratefish = (int?)xml.Attribute("cratefish") ?? 0;
			NextCratefishRewardCount = (int?)xml.Attribute("nextCratefishReward") ?? CratefishRewardStep;
			Lives = (int?)xml.Attribute("lives") ?? Engine.Settings.Lives;
			CanRespawn = (bool?)xml.Attribute("canRespawn") ?? Engine.Settings.CanRespawn;
			mobileID = (long?)xml.Attribute("mobile") ?? 0;
			mobile = null;

			var respawn = xml.Element("RespawnLocation");
			if (respawn != null)
				RespawnLocation = new Point((int?)respawn.Attribute("x") ?? 0, (int?)respawn.Attribute("y") ?? 0);

			Flags.Clear();
			foreach (var flag in xml.Element("Flags")?.Elements("Flag") ?? Enumerable.Empty<XElement>())
			{
				if (Enum.TryParse(flag.Value, out GameFlags value))
					Flags.Add(value);
			}

			forms.Clear();
			foreach (var element in xml.Element("Forms")?.Elements("Form") ?? Enumerable.Empty<XElement>())
				forms.Add(Form.FromXml(element));

			Array.Clear(equippedForms, 0, equippedForms.Length);
			foreach (var slot in xml.Element("EquippedForms")?.Elements("Slot") ?? Enumerable.Empty<XElement>())
			{
				int index = (int?)slot.Attribute("index") ?? -1;
				if (index >= 0 && index < FormSlots)
					equippedForms[index] = GetForm(slot.Value);
			}

			cachedFormEquips.Clear();
			foreach (var cache in xml.Element("CachedFormEquips")?.Elements("Cache") ?? Enumerable.Empty<XElement>())
			{
				var names = new List<string>(new string[FormSlots]);
				foreach (var slot in cache.Elements("Slot"))
				{
					int index = (int?)slot.Attribute("index") ?? -1;
					if (index >= 0 && index < FormSlots)
						names[index] = slot.Value;
				}
				cachedFormEquips[(string)cache.Attribute("form")] = names;
			}

			unlockedUpgrades.Clear();
			foreach (var element in xml.Element("Upgrades")?.Elements("Upgrade") ?? Enumerable.Empty<XElement>())
			{
				if (Upgrade.Upgrades.TryGetValue(element.Value, out Upgrade upgrade))
					unlockedUpgrades.Add(upgrade);
			}

			var stats = xml.ElementByName("stats");
			if (stats != null)
				Stats = new Statistics(Engine.Settings.CountsTowardsGlobalStats).FromXml(stats);

			var inventory = xml.ElementByName("inventory");
			if (inventory != null)
			{
				Inventory = new Inventory(this);
				Inventory.FromXml(inventory);
			}

			var equipment = xml.ElementByName("equipment");
			if (equipment != null)
			{
				Equipment = new Equipment(this);
				Equipment.FromXml(equipment);
			}

			QuickbarXml = xml.Element("Quickbar") != null ? xml : null;
			return this;
		}

		/// <summary>
		/// Called once the floors are loaded: the body is found and the worn items give their unique bonuses again.
		/// </summary>
		public void OnFinishLoad()
		{
			uniqueBonuses.Clear();
			foreach (var item in EquippedItems)
			{
				foreach (var bonus in item.Bonuses.OfType<EquipmentUniqueBonus>())
					AddUniqueBonus(bonus);
				if (Mobile != null)
				{
					foreach (var ability in item.Abilities)
						ability.Owner = Mobile;
				}
			}
			appliedAbilities = ActiveAbilities.ToList();
		}

		#endregion
	}
}
