/*
 * Represents an item bonus that grants one mastery. The name is looked up through
 * ItemMastery.CreateMastery for a display name, and the prefix is fixed. Attaching the bonus to an
 * item, or removing it, tells the equippable item to add or remove that mastery. Unlike the
 * ability bonus, it carries an identification flag. The visible value of that flag depends on
 * engine settings and on the player's Appraisal, and merging can clear it. Serialization stores
 * the mastery name, plus the named and unidentified flags only when they differ from their
 * defaults.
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

using MidBoss.Entities.Masteries;
using MidBoss.Entities.Abilities;

namespace MidBoss.Items
{
	public class EquipmentMasteryBonus : IEquipmentBonus, IXSerializable<EquipmentMasteryBonus>
	{
		private string mastery;
		private string displayName;
		private string prefix;

		private bool unidentified;
		private bool named = true;

		public EquipmentMasteryBonus()
		{ }
		public EquipmentMasteryBonus(Type masteryType)
		{
			mastery = masteryType.Name;
			var mastAttr = (MasteryAttribute)masteryType.GetCustomAttribute(typeof(MasteryAttribute));
			if (mastAttr != null && !mastAttr.Name.IsNullOrEmpty())
			{
				mastery = mastAttr.Name;
			}
			SetDisplayName();
		}
		public EquipmentMasteryBonus(string masteryName)
		{
			mastery = masteryName;
			SetDisplayName();
		}

		/// <summary>
		/// When no mastery is found, displayName keeps its previous value, which is null on a new
		/// instance, so ToString can return null; the prefix is set either way.
		/// </summary>
		protected void SetDisplayName()
		{
			var maste = ItemMastery.CreateMastery(mastery);
			if (maste != null)
			{
				displayName = maste.Effect.Name;
			}
			prefix = "Master";
		}

		public void ApplyTo(IMobile mobile)
		{ }

		public void RemoveFrom(IMobile mobile)
		{ }

		public void OnAddToItem(IEquippable equip)
		{
			equip.AddMastery(mastery);
		}
		public void OnRemoveFromItem(IEquippable equip)
		{
			equip.RemoveMastery(mastery);
		}

		public bool CanMergeWith(IEquipmentBonus bonus)
		{
			var abil = bonus as EquipmentMasteryBonus;
			if (abil == null)
			{
				return false;
			}
			// Identification state is not compared here; MergeWith reconciles it after a match
			// instead.
			return mastery == abil.mastery && !this.Equals(bonus);
		}

		/// <summary>
		/// An unidentified survivor becomes identified when merged with an identified copy. For
		/// example, with UnidentifiedItems on, this raw true and the other raw false clears the
		/// flag. Raw state ignores Appraisal, so appraisal alone never changes what is stored.
		/// </summary>
		public bool MergeWith(IEquipmentBonus bonus)
		{
			var alright = this.CanMergeWith(bonus);
			if (alright && this.GetRawUnidentified() && !bonus.GetRawUnidentified())
			{
				Unidentified = false;
			}
			return alright;
		}
		/// <summary>
		/// Iterates backwards so removals do not skip entries; this instance is never removed
		/// because CanMergeWith excludes itself.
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
			return displayName;
		}


		public string MasteryName
		{
			get { return mastery; }
		}
		public long SourceID { get; set; }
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
			get { return null; }
		}

		public void SetCurse(CurseSeverity value, IMobile mobile, Boolean isEquipped)
		{ }


		/// <summary>
		/// Reads as identified whenever a player with Appraisal exists. Otherwise it is
		/// unidentified only if the engine enables unidentified items and the stored flag is set.
		/// The setter stores the flag as given.
		/// </summary>
		public bool Unidentified
		{
			get
			{
				if (Engine.Player != null && Engine.Player.Appraisal)
				{
					return false;
				}
				return Engine.UnidentifiedItems && unidentified;
			}
			set { unidentified = value; }
		}

		public CurseSeverity Curse
		{
			get { return CurseSeverity.None; }
		}
		public int Cost
		{
			get { return 15; }
		}

		public int NonCursedCost
		{
			get { return Cost; }
		}

		/// <summary>
		/// Same test as the Unidentified getter without the Appraisal check, used when deciding
		/// merges.
		/// </summary>
		public bool GetRawUnidentified()
		{
			return Engine.UnidentifiedItems && unidentified;
		}

		public bool Named { get { return named; } set { named = value; } }

		public bool LatePrefix => true;

		#region Serialization
		public XElement ToXml(string name = null) 
		{
			var element = new XElement("EquipmentBonus");
			element.AddNameTo(name);
			element.AddAssemblyQualifiedName(GetType());
			
			element.Add(new XAttribute("mastery", mastery));

			if (!named)
			{
				element.Add(new XAttribute("named", named));
			}
			// Writes the raw field rather than the Unidentified property, so appraisal or engine
			// settings never change what is saved.
			if (unidentified)
			{
				element.Add(new XAttribute("unidentified", unidentified));
			}
			return element;
		}

		public EquipmentMasteryBonus FromXml(XElement xml)
		{
			// Missing attributes fall back to named true and unidentified false, the same values
			// ToXml omits.
			this.mastery = xml.AttributeToString("mastery");
			this.named = xml.AttributeToBool("named", true);
			this.unidentified = xml.AttributeToBool("unidentified", false);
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
