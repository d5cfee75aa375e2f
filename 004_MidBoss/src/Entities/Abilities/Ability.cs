/*
 * Base type for player and NPC abilities. It stores the fixed traits each subclass passes to its
 * constructor, builds tooltip text from costs, range and damage, and offers overridable hooks for
 * targeting, equipping and damage. A static constructor scans the loaded assemblies once for
 * concrete Ability types with a constructor taking one IMobile and registers them by name.
 * CreateAbility and AddAllAbilities build instances from that registry. Abilities compare equal by
 * display name alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Reflection;
using Galsavel.Framework.Time;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;
using MidBoss.PC;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TextureFontLib;

namespace MidBoss.Entities.Abilities
{
	public abstract class Ability : IEquatable<Ability>
	{
		private IMobile owner;
		private string name;
		private bool innate;
		private bool passive;
		private bool targeted;
		private string image;
		private int range;
		private int staCost;
		private int manaCost;
		private bool alwaysKnown;
		private bool unlearnable;
		private Color color;
		private bool targetSelf;
		private bool targeting;
		private bool endTurn;
		private bool isAttack;
		private bool npcCanUse;
		private bool targetStatic;
		private string internalName;
		private string prefix;
		private string suffix;
		private int area;
		private bool groundTarget;
		private bool piercingDamage;
		private bool isAura;
		private List<ItemMastery> masteries;
		private bool toggle;
		private bool isRanged;

		protected virtual string UseSoundAsset => null;

		public Ability(IMobile owner, string name, string image, bool innate, bool passive, bool targeted, int range = 0, int staCost = 0,
			int manaCost = 0, bool targetSelf = false, bool alwaysKnown = false, bool endTurn = true, bool isAttack = false, 
			bool npcCanUse = true, bool targetStatic = true, int area = 0, bool groundTarget = false, bool piercingDamage = false,
			bool isAura = false, bool unlearnable = false, bool toggle = false, bool isRanged = false)
		{
			this.name = name;
			this.innate = innate;
			this.passive = passive;
			this.targeted = targeted;
			this.image = image;
			this.range = range;
			this.staCost = staCost;
			this.manaCost = manaCost;
			this.alwaysKnown = alwaysKnown;
			this.unlearnable = unlearnable;
			this.targetSelf = targetSelf;
			this.endTurn = endTurn;
			this.owner = owner;
			this.isAttack = isAttack;
			this.npcCanUse = npcCanUse;
			this.targetStatic = targetStatic;
			this.area = area;
			this.groundTarget = groundTarget;
			this.piercingDamage = piercingDamage;
			this.isAura = isAura;
			this.toggle = toggle;
			this.isRanged = isRanged;
			this.masteries = new List<ItemMastery>();
			// internalName starts as the runtime subclass name and is replaced by the attribute's
			// Name when one is given, which matches the key the static registry uses for the same
			// type.
			Type t = this.GetType();
			this.internalName = t.Name;
			AbilityAttribute att = (AbilityAttribute)t.GetCustomAttribute(typeof(AbilityAttribute));

			if(att != null)
			{
				if (!att.Name.IsNullOrEmpty())
					this.internalName = att.Name;

				this.prefix = att.ItemPrefix;
				this.suffix = att.ItemSuffix;
				// When the attribute sets neither an item prefix nor a suffix, the display name
				// becomes the prefix. Without the attribute, both stay null.
				if(this.prefix == null && this.suffix == null)
					this.prefix = this.name;
			}
		}

		public virtual bool ShouldNpcUse(IMobile target)
		{
			return true;
		}

		public virtual bool IsValidTarget(IAttackable target, IMobile source)
		{
			if (!BaseAttack.IsValidTarget(target, source))
				return false;
			return true;
		}

		public override sealed string ToString()
		{
			return GetDesc();
		}

		protected virtual string GetDesc() {
			return null;
		}

		/// <summary>
		/// With an owner, the tooltip uses the owner's adjusted stamina and mana costs; otherwise
		/// it uses this ability's base costs.
		/// </summary>
		public virtual string GetToolTipText(IAbilityOwner owner = null)
		{
			//get base stats
			if (owner != null)
				return GetToolTipText(owner.GetStaminaCost(this), owner.GetManaCost(this));
			return GetToolTipText(this.StaCost, this.ManaCost);
		}

		public virtual void ToggleState(bool silent)
		{
			this.targeting = !this.targeting;
		}

		public string GetToolTipText(int modifiedStaCost, int modifiedManaCost)
		{
			string desc = GetDesc();
			// A cost of 0 or int.MaxValue is left out, and the parts are joined with ", ". For
			// example, 5 stamina and 3 mana give "5 sta, 3 mana", with colour codes around the
			// units.
			string cost = modifiedStaCost > 0 && modifiedStaCost < int.MaxValue
				? modifiedStaCost + ControlCode.FromColor(Engine.Colors.StaminaCost) + " sta" + ControlCode.FromColor() : "";
			if (!cost.IsNullOrEmpty() && modifiedManaCost > 0 && modifiedManaCost < int.MaxValue)
				cost += ", ";
			cost += modifiedManaCost > 0 && modifiedManaCost < int.MaxValue
				? modifiedManaCost + ControlCode.FromColor(Engine.Colors.ManaCost) + " mana" + ControlCode.FromColor() : "";
			// Active and toggle abilities add a reach or upkeep part. Passive non-toggle abilities
			// add none.
			if (!this.Passive || this.Toggle)
			{
				if (!cost.IsNullOrEmpty() && !this.Toggle)
					cost += ", ";
				// A toggle appends " per turn" without a comma, so 3 mana reads "3 mana per turn".
				// Otherwise "range N" or "target self" is appended after a comma.
				cost += !this.Toggle
				? this.Range > 0 ? "range " + this.Range : "target self"
				: " per turn";
			}
			if (!cost.IsNullOrEmpty() && this.GroundTarget)
				cost += ", ";
			// Ground targeting is appended last. The first letter is then upper-cased, so "range
			// 3" shows as "Range 3", while a part that starts with a digit is unchanged.
			cost += this.GroundTarget ? "ground targeting" : "";
			//format it
			if (!cost.IsNullOrEmpty() && (cost.ToUpperInvariant()[0] != cost[0]))
				cost = cost.Substring(0, 1).ToUpperInvariant() + cost.Substring(1);

			// Buff multipliers are added to a base of 1. Two buffs returning 0.25 each give 1.5,
			// so damage of 4–6 shows as 6–9.
			double extraDmg = 1;
			if(this.Owner != null && this.Owner.Buffs != null) {
				foreach(StatusEffect buff in this.Owner.Buffs)
					extraDmg += buff.GetDamageMultiplier(null, DamageType.Physical, false, false, this.IsRanged);
			}

			string dmg = null;
			if(this.isAttack)
			{
				int min = Calc.Round((GetMinDamage() * extraDmg));
				int max = Calc.Round((GetMaxDamage() * extraDmg));

				// A damage line appears only for attacks whose rounded minimum or maximum is
				// non-zero.
				if(min != 0 || max != 0)
					dmg = GetDamageString(min, max, GetDamageType(), this.PiercingDamage, this.IsAreaOfEffect, this.IsAura);
			}

			string toolTip;
			// The description, damage and cost are stacked as separate lines, and empty parts are
			// skipped. The result is null when all three are empty.
			if (desc.IsNullOrEmpty() && dmg.IsNullOrEmpty())
				toolTip = null;
			else if (desc.IsNullOrEmpty())
				toolTip = dmg;
			else if (dmg.IsNullOrEmpty())
				toolTip = desc;
			else toolTip = desc + Environment.NewLine + dmg;

			if (toolTip.IsNullOrEmpty() && cost.IsNullOrEmpty())
				toolTip = null;
			else if (toolTip.IsNullOrEmpty())
				toolTip = cost;
			else if (!cost.IsNullOrEmpty())
				toolTip += Environment.NewLine + cost;

			return toolTip;
		}

		/// <summary>
		/// Equal bounds print one number, and any tags follow in parentheses. For example, 3, 5,
		/// "Physical" with piercing gives "Damage: 3-5 (Physical, Piercing)".
		/// </summary>
		public static string GetDamageString(int minDmg, int maxDmg, string dmgType, bool piercing = false, bool areaEffect = false, bool aura = false)
		{
			string desc;
			if (minDmg == maxDmg)
				desc = "Damage: " + minDmg;
			else
				desc = "Damage: " + minDmg + "-" + maxDmg;

			List<string> extra = new List<string>();
			if (!dmgType.IsNullOrEmpty())
				extra.Add(dmgType);
			if (piercing)
				extra.Add("Piercing");
			if (areaEffect)
				extra.Add("AoE");
			if (aura)
				extra.Add("Aura");
			if (extra.Count > 0)
				desc += $" ({string.Join(", ", extra)})";

			return desc;
		}

		public virtual void Equip(IMobile mobile)
		{

		}

		public virtual void Unequip(IMobile mobile)
		{
			// For a toggle ability this goes through ToggleState, so an active toggle is switched
			// off when it is unequipped.
			this.Targeting = false;
		}

		/* If target is null, then no attackable target exists at the place being moused over	*/
		// return false if targeting failed
		public virtual bool Target(IAttackable target, IMobile source)
		{
			return true;
		}

		// return false if targeting failed
		public virtual bool Target(Point target, Point sourceTile, IMobile source)
		{
			return true;
		}

		public bool Target(Point target, IMobile source, IEnumerable<Point> area)
		{
			// A null or empty area is replaced by AoEAttack's area around the target, sized by
			// this ability's Area, before TargetAoE is called.
			if (area == null || area.Count() <= 0)
				area = AoEAttack.GetAoEArea(source, target, this.Area);

			return TargetAoE(target, source, area);
		}

		public virtual bool TargetAoE(Point target, IMobile source, IEnumerable<Point> area)
		{
			return true;
		}

		/// <summary>
		/// A self-targeting ability accepts only its source, and any other ability rejects the
		/// source. Destructible objects are refused when the targetStatic field is false.
		/// </summary>
		public virtual bool CanTarget(IAttackable target, IMobile source)
		{
			if (target == source && !this.TargetSelf)
				return false;

			if (target != source && this.TargetSelf)
				return false;

			if (target is DestructibleObject && !targetStatic)
				return false;

			return true;
		}

		/// <summary>
		/// Returns null when there is no use sound. Otherwise the play flag is passed on to the
		/// SoundAction.
		/// </summary>
		protected virtual SoundAction PlaySound(IMobile source, bool play = true)
		{
			if (this.UseSound != null)
				return new SoundAction(source, this.UseSound, play);

			return null;
		}

		public virtual bool IsPositive(IAttackable target)
		{
			return false;
		}

		public virtual int GetMinDamage()
		{
			return 0;
		}

		public virtual int GetMaxDamage()
		{
			return 0;
		}

		public virtual string GetDamageType()
		{
			return null;
		}

		public virtual void OnEquippedAbilitiesChanged(IEnumerable<Ability> abilities, IMobile mobile)
		{

		}

		public virtual void OnEquippedItemsChanged(Equipment equipment, IMobile mobile)
		{
		}

		public void DisplayUseMessage(IAttackable target, IMobile source)
		{
			GameLog.Write(Engine.Colors.GetLogColor(false, source, target), 
				$"{Entity.FormatName(source)} used {Name} on {Entity.FormatName(target, true, source)}.");
		}

		public virtual int GetExtraManaCost(Point targetPos)
		{
			return 0;
		}

		public virtual int GetExtraManaCost(IAttackable target)
		{
			return 0;
		}

		public virtual int GetExtraStaminaCost(Point targetPos)
		{
			return 0;
		}

		public virtual int GetExtraStaminaCost(IAttackable target)
		{
			return 0;
		}


		/// <summary>
		/// Equality uses only name, in line with GetHashCode, so two instances of one ability with
		/// different owners are interchangeable as keys and list entries.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is null)
				return false;

			if (!(obj is Ability abl))
				return false;

			return abl.name == this.name;
		}

		public bool Equals(Ability ability)
		{
			if (ability is null)
				return false;

			return ability.name == this.name;
		}

		public static bool operator ==(Ability a, Ability b)
		{
			// The reference check first lets two nulls compare equal before the null test below.
			if (ReferenceEquals(a, b))
				return true;

			if(a is null || b is null)
				return false;

			return a.name == b.name;
		}

		public static bool operator !=(Ability a, Ability b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return name.GetHashCode();
		}

		public string Desc => GetDesc();
		public string Name => name;
		public string InternalName => this.internalName ?? this.GetType().Name;
		public string ItemPrefix => this.prefix;
		public string ItemSuffix => this.suffix;
		public bool Innate => innate;
		public bool Passive => passive;
		public bool Targeted => targeted;
		public bool AlwaysKnown => alwaysKnown;
		public bool Unlearnable => unlearnable;
		public bool Toggle => this.toggle;
		/// <summary>
		/// For toggle abilities the targeting field doubles as the on/off state.
		/// </summary>
		public bool ToggledOn => this.toggle && this.targeting;
		public virtual bool TargetSelf => targetSelf;
		public string Image => image;
		public virtual int StaCost => staCost;
		public virtual int ManaCost => manaCost;
		public virtual int BaseRange => range;
		/// <summary>
		/// The owner's range bonus for this ability is added to the base range. Without an owner,
		/// the base range is returned.
		/// </summary>
		public virtual int Range => this.Owner == null ? this.BaseRange : this.BaseRange + this.Owner.GetRangeBonus(this);
		public Color Color
		{
			get => color;
			set => color = value;
		}

		public bool Targeting
		{
			get => this.targeting;
			set
			{
				// A toggle flips only through ToggleState(false) and only when the value changes,
				// so setting the current value again does nothing.
				if (this.Toggle)
				{
					if (this.targeting != value)
						this.ToggleState(false);
				}
				else
					this.targeting = value;
			}
		}


		/// <summary>
		/// The sound is looked up through Resources on every read, and it is null when no asset
		/// name is given.
		/// </summary>
		public Sound UseSound => string.IsNullOrEmpty(this.UseSoundAsset) ? null :
			Resources.GetSound(this.UseSoundAsset);

		public virtual bool EndTurn => this.endTurn;

		public IMobile Owner
		{
			get => owner;
			set => owner = value;
		}

		public virtual bool IsAttack => this.isAttack;

		public virtual bool NpcCanUse => this.npcCanUse;

		public virtual bool TargetStatic => this.targetStatic;

		public static Dictionary<string, Type> Abilities => abilities;
		public virtual int Area => this.area;

		public bool IsAura => this.isAura;

		public virtual bool IsAreaOfEffect => this.Area > 0;

		public virtual bool GroundTarget => this.groundTarget;

		public virtual bool PiercingDamage => this.piercingDamage;

		public List<ItemMastery> Masteries => masteries;

		public virtual string CardText => null;

		public virtual bool IsRanged => this.isRanged;

		static Dictionary<string, Type> abilities;

		/// <summary>
		/// The registry key is the attribute's Name or else the class name. When two types share a
		/// key, the later one overwrites the earlier. Types without a public constructor taking
		/// exactly one IMobile are skipped.
		/// </summary>
		static Ability()
		{
			abilities = new Dictionary<string, Type>();
			foreach (Assembly a in AssemblyList.GetRealAssemblyList())
			{
				foreach (Type t in a.GetTypes())
				{
					if (!typeof(Ability).IsAssignableFrom(t) || t.IsAbstract)
						continue;

					ConstructorInfo info = t.GetConstructor(new Type[]
					{
						typeof(IMobile)
					});
					if (info == null)
						continue;

					string name = t.Name;
					AbilityAttribute att = (AbilityAttribute)t.GetCustomAttribute(typeof(AbilityAttribute));
					if (att != null && !att.Name.IsNullOrEmpty())
						name = att.Name;

					abilities[name] = t;
				}
			}
		}

		/// <summary>
		/// The registry is enumerated lazily and each type is built with the given owner. Types
		/// whose construction throws or yields no Ability are silently skipped, and every
		/// enumeration creates new instances.
		/// </summary>
		public static IEnumerable<Ability> AddAllAbilities(IMobile owner)
		{
			foreach (KeyValuePair<string, Type> kvp in abilities)
			{
				Ability abl = null;
				try
				{
					abl = Activator.CreateInstance(kvp.Value, owner) as Ability;
				}
				catch
				{
				}

				if (abl != null)
					yield return abl;
			}
		}

		/// <summary>
		/// name is the registry key, not the display name. An unknown key logs a warning and a
		/// constructor failure logs an error; both cases return null.
		/// </summary>
		public static Ability CreateAbility(string name, IMobile owner = null)
		{
			if (!abilities.TryGetValue(name, out var abl))
			{
				Log.WriteLine(LogType.Warning, "Attempted to create unknown ability '" + name + "'");
				return null;
			}

			Ability item = null;
			try
			{
				item = Activator.CreateInstance(abl, owner) as Ability;
			}
			catch (Exception e)
			{
				Log.WriteLine(LogType.Error, "Error creating instance of ability with name '" + name + "'");
				Log.WriteException(LogType.Error, e);
			}

			return item;
		}
	}
}
