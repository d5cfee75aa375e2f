/*
 * Represents an item bonus that grants one ability. The ability name is turned into a display
 * name, prefix and suffix by building a temporary ability instance. Attaching the bonus to an
 * item, or removing it, only tells the equippable item to add or remove that name. Mobile effects,
 * curses and identification do nothing here, and the cost is a constant. Merge drops other bonuses
 * for the same ability from a list. The XML form keeps only the ability name and a named flag, and
 * display data is rebuilt on load.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Xml.Linq;
using Galsavel.Framework;
using MidBoss.Entities;
using Galsavel.Framework.Xml;
using MidBoss.Attributes;
using Microsoft.Xna.Framework;
using MidBoss.Entities.Abilities;


namespace MidBoss.Items
{
	public class EquipmentAbilityBonus : IEquipmentBonus, IXSerializable<EquipmentAbilityBonus>
	{
		private string ability;
		private string displayName;
		private string prefix;
		private string suffix;

		private bool named = true;

		public EquipmentAbilityBonus()
		{ }
		/// <summary>
		/// Uses the AbilityAttribute name when it is present and non-empty, otherwise the type's
		/// short name, so lookup and item registration share one key.
		/// </summary>
		public EquipmentAbilityBonus(Type abilityType)
		{
			ability = abilityType.Name;
			var mastAttr = (AbilityAttribute)abilityType.GetCustomAttribute(typeof(AbilityAttribute));
			if (mastAttr != null && !mastAttr.Name.IsNullOrEmpty())
			{
				ability = mastAttr.Name;
			}
			SetDisplayName();
		}
		public EquipmentAbilityBonus(string abilityName)
		{
			ability = abilityName;
			SetDisplayName();
		}

		/// <summary>
		/// Builds a throwaway ability with a null second argument only to copy its name and item
		/// affixes; ability must be set first, and FromXml runs this again after loading.
		/// </summary>
		protected void SetDisplayName()
		{
			var abil = Ability.CreateAbility(ability, null);
			displayName = abil.Name;
			prefix = abil.ItemPrefix;
			suffix = abil.ItemSuffix;
		}

		public void ApplyTo(IMobile mobile)
		{ }

		public void RemoveFrom(IMobile mobile)
		{ }

		public void OnAddToItem(IEquippable equip)
		{
			equip.AddAbility(ability);
		}
		public void OnRemoveFromItem(IEquippable equip)
		{
			equip.RemoveAbility(ability);
		}

		public bool CanMergeWith(IEquipmentBonus bonus)
		{
			var abil = bonus as EquipmentAbilityBonus;
			if (abil == null)
			{
				return false;
			}
			// Requires a different instance for the same ability with matching raw identification;
			// GetRawUnidentified is false for every EquipmentAbilityBonus, so that last test
			// always passes here.
			return ability == abil.ability && !this.Equals(bonus)
				&& this.GetRawUnidentified() == bonus.GetRawUnidentified();
		}

		public bool MergeWith(IEquipmentBonus bonus)
		{
			return CanMergeWith(bonus);
		}
		/// <summary>
		/// Walks backwards so RemoveAt does not shift entries not yet visited; this bonus survives
		/// in the list because CanMergeWith rejects itself.
		/// </summary>
		public void Merge(List<IEquipmentBonus> list)
		{
			for (int i = list.Count - 1; i >= 0; --i) 
			{
				if (this.MergeWith(list[i]))
				{
					list.RemoveAt(i);
				}
			}
		}
		public int CompareTo(params IItem[] items)
		{
			return 0;
		}
		public override string ToString()
		{
			return "Ability: " + displayName;
		}


		public string AbilityName
		{
			get { return ability; }
		}
		public long SourceID { get; set; }
		/// <summary>
		/// Prefix and Suffix give null when Named is false, so an unnamed bonus contributes no
		/// affix while still granting the ability.
		/// </summary>
		public string Prefix
		{
			get
			{
				if (!named)
				{
					return null;
				}
				return prefix;
			}
		}
		public string Suffix
		{
			get
			{
				if (!named)
				{
					return null;
				}
				return suffix;
			}
		}

		public void SetCurse(CurseSeverity value, IMobile mobile, Boolean isEquipped)
		{ }

		public bool Unidentified
		{
			get { return false; }
			set { }
		}

		public CurseSeverity Curse
		{
			get { return CurseSeverity.None; }
		}
		public int Cost
		{
			get { return 40; }
		}

		public int NonCursedCost
		{
			get { return Cost; }
		}

		public bool GetRawUnidentified()
		{
			return false;
		}

		public bool Named { get { return named; } set { named = value; } }

		public bool LatePrefix => false;

		#region Serialization
		/// <summary>
		/// The named flag is written only when false, matching the true default FromXml applies
		/// when the attribute is absent.
		/// </summary>
		public XElement ToXml(string name = null) 
		{
			var element = new XElement("EquipmentBonus");
			element.AddNameTo(name);
			element.AddAssemblyQualifiedName(GetType());
			
			element.Add(new XAttribute("ability", ability));
			if (!named)
			{
				element.Add(new XAttribute("named", named));
			}
			return element;
		}

		public EquipmentAbilityBonus FromXml(XElement xml)
		{
			this.ability = xml.AttributeToString("ability");
			this.named = xml.AttributeToBool("named", true);
			SetDisplayName();
			return this;
		}

		public object FillFromXml(XElement xml)
		{
			return this.FromXml(xml);
		}


		#endregion
	}
}
