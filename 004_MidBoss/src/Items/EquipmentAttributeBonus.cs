/*
 * Adds a modifier to one named attribute of a mobile while equipped, and removes it again. The
 * target name is mapped through BaseAttribute.AttributeAliases on construction and load. A curse
 * keeps a negated, rescaled copy of the modifier, which the Modifier property hands out while the
 * curse is active. SetNames turns the target or the curse into a display prefix or suffix. Equal
 * uncursed bonuses on one target merge by adding their modifiers, CompareTo scores this bonus
 * against matching bonuses on other items, and ToXml and FromXml store the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xml;

namespace MidBoss.Items
{
	public class EquipmentAttributeBonus : IEquipmentBonus, IXSerializable<EquipmentAttributeBonus>, IXSerializable
	{
		#region Construction

		public EquipmentAttributeBonus()
		{
		}

		/// <summary>
		/// When the alias table has an entry for the name, the alias is kept instead, so target
		/// matches the attribute names that ApplyTo and RemoveFrom compare against.
		/// </summary>
		public EquipmentAttributeBonus(string attribName, ItemAttributeModifier modifier)
		{
			target = attribName;
			if (BaseAttribute.AttributeAliases.TryGetValue(target, out string alias)) {
				target = alias;
			}
			this.modifier = modifier;
			SetNames();
		}

		public EquipmentAttributeBonus(AttributeType type, ItemAttributeModifier modifier)
			: this(type.ToString(), modifier)
		{
		}

		#endregion

		#region Accessors and mutators

		/// <summary>
		/// The cursed copy is used only while Curse reports a curse and SetCurse has built a copy;
		/// otherwise the uncursed modifier is used.
		/// </summary>
		public ItemAttributeModifier Modifier => (Curse != CurseSeverity.None && cursedModifier != null) ? cursedModifier : modifier;

		public string Target => target;

		private string target;
		private ItemAttributeModifier modifier;
		private string prefix;
		/// <summary>
		/// When Named is false, both affixes read as null even though SetNames still computed them.
		/// </summary>
		public string Prefix => named ? prefix : null;
		private string suffix;
		public string Suffix => named ? suffix : null;
		private bool unidentified;
		private CurseSeverity curse;
		private ItemAttributeModifier cursedModifier;

		/// <summary>
		/// Reports None whenever Engine.CursedItems is off, but the stored curse is kept and is
		/// still written by ToXml.
		/// </summary>
		public CurseSeverity Curse => Engine.CursedItems ? curse : CurseSeverity.None;

		public bool Unidentified
        {
			// Player appraisal always reveals the bonus; otherwise it needs both the global switch
			// and this bonus's own flag. The setter hides or shows both modifiers so the cursed
			// copy stays in step.
			get => (Engine.Player != null && Engine.Player.Appraisal) ? false : Engine.UnidentifiedItems && unidentified;
			set {
				unidentified = value;
				modifier.SetHidden(value);
				if (cursedModifier != null) {
					cursedModifier.SetHidden(value);
				}
			}
        }

		/// <summary>
		/// The id is written to the cursed copy too, so whichever modifier is applied carries the
		/// same source.
		/// </summary>
		public long SourceID
        {
			get => modifier.SourceID;
			set
            {
				modifier.SourceID = value;
				if (cursedModifier != null) {
					cursedModifier.SourceID = value;
				}
			}
        }

		public int Cost => Modifier.Value;
		public int NonCursedCost => modifier.Value;

		private bool named = true;
        public bool Named
        {
			get => named;
			set => named = value;
		}

		public bool LatePrefix => false;

		#endregion

		#region Methods

		/// <summary>
		/// Both affixes are cleared first. Uncursed, the target name becomes the suffix, but listed
		/// attributes swap it for a prefix; Adamancy keeps its suffix and also gains "Adamant".
		/// Cursed, there is no suffix and the prefix is a curse name.
		/// </summary>
		protected virtual void SetNames()
		{
			suffix = prefix = null;
			if (Curse == Items.CurseSeverity.None) {
				suffix = target;
				if (suffix == AttributeType.MinMeleeDamage.ToString() || suffix == AttributeType.MaxMeleeDamage.ToString()) {
					suffix = null;
					prefix = "Slayer's";
				}
				else if (suffix == AttributeType.MinMagicDamage.ToString() || suffix == AttributeType.MaxMagicDamage.ToString()) {
					suffix = null;
					prefix = "Magic";
				}
				else if (suffix == AttributeType.Adamancy.ToString()) {
					prefix = "Adamant";
				}
				else if (suffix == AttributeType.Cruelty.ToString()) {
					suffix = null;
					prefix = "Cruel";
				}
				else if (suffix == AttributeType.Relentlessness.ToString()) {
					suffix = null;
					prefix = "Relentless";
				}
				else if (suffix == AttributeType.Violence.ToString()) {
					suffix = null;
					prefix = "Violent";
				}
				else if (suffix == AttributeType.Accuracy.ToString()) {
					suffix = null;
					prefix = "Accurate";
				}
				else if (suffix == AttributeType.Critical.ToString()) {
					suffix = null;
					prefix = "Vorpal";
				}
				else if (suffix == AttributeType.Evasion.ToString()) {
					suffix = null;
					prefix = "Evasive";
				}
				else if (suffix == AttributeType.Stealth.ToString()) {
					suffix = null;
					prefix = "Stealthy";
				}
			}
			else {
				suffix = null;
				// The generator is seeded from the lowercased target's hash, so repeated calls for
				// the same target pick the same curse name.
				var random = new Galsavel.Framework.Random.MersenneTwister(target.ToLowerInvariant().GetHashCode());
				prefix = Curse.GetCurseName(random);
			}
		}

		/// <summary>
		/// Only the first attribute whose name equals target gets the active modifier; if none
		/// matches, nothing is added.
		/// </summary>
		public void ApplyTo(IMobile mobile)
		{
			foreach (ModifiableAttribute attrib in mobile.Attributes) {
				if (attrib.Name == target) {
					attrib.AddModifier(Modifier);
					return;
				}
			}
		}

		/// <summary>
		/// Both the uncursed and the cursed modifier are removed, because the one that was added
		/// depended on the curse state at apply time. Stack counts go back to 1.
		/// </summary>
		public void RemoveFrom(IMobile mobile)
		{
			foreach (ModifiableAttribute attrib in mobile.Attributes) {
				if (attrib.Name == target) {
					attrib.RemoveModifier(modifier);
					modifier.CurStacks = 1;
					if (cursedModifier != null) {
						attrib.RemoveModifier(cursedModifier);
						cursedModifier.CurStacks = 1;
					}
					return;
				}
			}
		}

        public void OnAddToItem(IEquippable equip)
        {
        }

        public void OnRemoveFromItem(IEquippable equip)
        {
        }

		public bool CanMergeWith(IEquipmentBonus bonus)
        {
			EquipmentAttributeBonus attrBonus = bonus as EquipmentAttributeBonus;
			if (attrBonus == null) {
				return false;
			}
			// Merging needs the same target, modifiers equal under ==, a different bonus object,
			// the same raw unidentified state ignoring appraisal, and no active curse on either
			// side.
			return target == attrBonus.target && modifier == attrBonus.modifier && !Equals(bonus) && GetRawUnidentified() == bonus.GetRawUnidentified() && Curse == Items.CurseSeverity.None && bonus.Curse == CurseSeverity.None;
        }

		public bool MergeWith(IEquipmentBonus bonus)
		{
			if (!CanMergeWith(bonus)) {
				return false;
			}
			EquipmentAttributeBonus attrBonus = (EquipmentAttributeBonus)bonus;
			modifier.Add(attrBonus.modifier);
			return true;
		}

		public void Merge(List<IEquipmentBonus> list)
        {
			// Walking backward keeps indices valid after RemoveAt. With three entries, removing
			// index 2 leaves indices 0 and 1 unchanged for the next steps.
			for (int i = list.Count - 1; i >= 0; i--) {
				if (MergeWith(list[i])) {
					list.RemoveAt(i);
				}
			}
        }

		private IEnumerable<EquipmentAttributeBonus> GetMatchingBonuses(IEquippable item, bool obfuscated = true)
		{
			foreach (IEquipmentBonus bonus in item.Bonuses) {
				EquipmentAttributeBonus attrBonus = bonus as EquipmentAttributeBonus;
				if (attrBonus != null) {
					if (attrBonus.target == target) {
						// By default, unidentified bonuses are left out, so hidden values don't
						// affect comparisons.
						if (obfuscated) {
							if (!attrBonus.Unidentified) {
								yield return attrBonus;
							}
						}
						else {
							yield return attrBonus;
						}
					}
				}
			}
		}

		/// <summary>
		/// Items that are not equippable are dropped before comparing.
		/// </summary>
		public int CompareTo(params IItem[] items) => CompareTo(items.Where(i => i is IEquippable).Select(i => (IEquippable)i).ToArray());

		public int CompareTo(params IEquippable[] items)
        {
			if (items == null || items.Length == 0) {
				return 0;
			}
			bool found = false;
			// These flags are only ever set to true, so HasValue means at least one weaker or one
			// stronger match was seen.
			bool? hasBetter = null;
			bool? hasWorse = null;
			for (int i = 0; i < items.Length; i++) {
				foreach (EquipmentAttributeBonus attrBonus in GetMatchingBonuses(items[i])) {
					int compResult = CompareTo(attrBonus);
					if (compResult > 0) {
						hasBetter = true;
					}
					else if (compResult < 0) {
						hasWorse = true;
					}
					found = true;
				}
			}
			if (!found) {
				// With no identified matching bonus on any item, the result is 1, or -1 when the
				// stored curse field is set.
				return curse != CurseSeverity.None ? -1 : 1;
			}
            else if (hasBetter.HasValue && hasWorse.HasValue) {
				return 0;
			}
            else if (hasBetter.HasValue) {
				return 1;
			}
            else if (hasWorse.HasValue) {
				return -1;
			}
            else {
				return 0;
			}
        }

		private int CompareTo(EquipmentAttributeBonus bonus)
		{
			if (bonus == null) {
				return curse != CurseSeverity.None ? -1 : 1;
			}
			else {
				// The score is the base value difference plus the multiplier difference times 200,
				// rounded. For 5 and 0.10 against 3 and 0.05, the score is 2 + 10 = 12, so this
				// bonus is better.
				return (Modifier.BaseValue - bonus.Modifier.BaseValue) + Galsavel.Framework.Calc.Round((Modifier.BaseMultiplier - bonus.Modifier.BaseMultiplier) * 200d);
			}
		}

		public override string ToString()
        {
			// Negative values bring their own minus sign: "Accuracy +3" or "Accuracy -2".
			string plusSign = (Modifier.BaseValue >= 0) ? " +" : " ";
			return target + plusSign + Modifier.BaseValue;
        }

		/// <summary>
		/// While equipped, the bonus is removed first so the old modifier is not left on the
		/// mobile. It is reapplied after the curse and names change.
		/// </summary>
		public void SetCurse(CurseSeverity value, IMobile mobile, bool isEquipped)
        {
			if (mobile != null) {
				if (isEquipped) {
					RemoveFrom(mobile);
				}
			}
			curse = value;
			if (curse == CurseSeverity.None) {
				cursedModifier = null;
			}
			else {
				cursedModifier = modifier.Clone();
				cursedModifier.Cursed = true;
				switch (curse) {
					case CurseSeverity.Mild:
						cursedModifier.BaseMultiplier = -cursedModifier.BaseMultiplier / 2d;
						// The value is capped at -1 or lower. A base of 4 gives -2 for Mild, -4
						// for Normal and -6 for Severe. A base of 1 under Mild gives -1/2 = 0,
						// which the cap turns into -1.
						cursedModifier.BaseValue = Math.Min(-1, -cursedModifier.BaseValue / 2);
						break;
					case CurseSeverity.Normal:
						cursedModifier.BaseMultiplier = -cursedModifier.BaseMultiplier;
						cursedModifier.BaseValue = Math.Min(-1, -cursedModifier.BaseValue);
						break;
					case CurseSeverity.Severe:
						cursedModifier.BaseMultiplier = -cursedModifier.BaseMultiplier * 3d / 2d;
						cursedModifier.BaseValue = Math.Min(-1, -cursedModifier.BaseValue * 3 / 2);
						break;
				}
			}
			SetNames();
			if (mobile != null) {
				if (isEquipped) {
					ApplyTo(mobile);
				}
			}
        }

		/// <summary>
		/// Ignores player appraisal, so merge checks don't depend on the current player.
		/// </summary>
		public bool GetRawUnidentified()
        {
			return Engine.UnidentifiedItems && unidentified;
        }

		public bool IsTarget(AttributeType type)
        {
			// Uses the same alias mapping as the constructor so aliased names compare equal.
			string target = type.ToStringInvariant();
			if (BaseAttribute.AttributeAliases.TryGetValue(target, out string alias)) {
				target = alias;
			}
			return this.target == target;
        }

		#endregion

		#region IXSerializable

		public XElement ToXml(string name = null)
        {
			var retVal = new XElement("EquipmentBonus");
			retVal.AddNameTo(name);
			retVal.AddAssemblyQualifiedName(this.GetType());
			retVal.Add(new XAttribute("target", target));
            // Optional attributes are written only when they differ from the defaults FromXml
            // assumes: unidentified false, named true, curse None.
            if (unidentified) {
				retVal.Add(new XAttribute("unidentified", unidentified));
			}
			if (curse != CurseSeverity.None) {
				retVal.Add(curse.ToXml("curse"));
			}
			if (!named) {
				retVal.Add(new XAttribute("named", named));
			}
			retVal.Add(modifier.ToXml("modifier"));
			return retVal;
        }

		public EquipmentAttributeBonus FromXml(XElement xml)
        {
			target = xml.AttributeToString("target");
			named = xml.AttributeToBool("named", true);
			unidentified = xml.AttributeToBool("unidentified", false);
			// The modifier must be loaded before SetCurse, which clones it. The null mobile means
			// nothing is removed or applied.
			modifier = new ItemAttributeModifier().FromXml(xml.ElementByName("modifier")) as ItemAttributeModifier;
			SetCurse(xml.ElementByName("curse").ToEnum<CurseSeverity>(CurseSeverity.None, true), null, false);
			if (BaseAttribute.AttributeAliases.TryGetValue(target, out string alias)) {
				target = alias;
			}
			return this;
		}

        public object FillFromXml(XElement xml) => FromXml(xml);

        #endregion
    }
}
