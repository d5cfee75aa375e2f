using System;
using System.Xml.Linq;
using Galsavel.Framework.Xml;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;

namespace MidBoss.Items
{
	/// <summary>
	/// The change an item's bonus makes to one attribute of the mobile that wears it. It belongs to the item
	/// (SourceID), so the same item never counts twice, and it can be hidden while the bonus is unidentified.
	/// </summary>
	public class ItemAttributeModifier : AttributeMod
	{
		private long sourceID;
		private bool cursed;
		private bool hidden;

		public ItemAttributeModifier()
			: this(ModifierType.Final, 0)
		{
		}

		public ItemAttributeModifier(ModifierType type, int value)
			: base(type, "Equipment", value, 0, true, int.MaxValue)
		{
		}

		public long SourceID
		{
			get => sourceID;
			set => sourceID = value;
		}

		public bool Cursed
		{
			get => cursed;
			set => cursed = value;
		}

		public override bool Hidden => hidden;

		/// <summary>
		/// The name of the item the modifier comes from, as shown in an attribute's breakdown.
		/// </summary>
		public override string Source
		{
			get
			{
				IEntity item = null;
				if (sourceID != 0 && EntityReferences.Entities != null)
					EntityReferences.Entities.TryGetValue(sourceID, out item);
				string name = item != null ? item.Name : base.Source;
				return cursed ? name + " (cursed)" : name;
			}
		}

		public void SetHidden(bool value)
		{
			hidden = value;
		}

		/// <summary>
		/// Adds the value and multiplier of another modifier to this one (two bonuses merged into one).
		/// </summary>
		public void Add(ItemAttributeModifier other)
		{
			BaseValue += other.BaseValue;
			BaseMultiplier += other.BaseMultiplier;
		}

		public ItemAttributeModifier Clone()
		{
			return new ItemAttributeModifier(Type, BaseValue)
			{
				BaseMultiplier = BaseMultiplier,
				MinimumValue = MinimumValue,
				sourceID = sourceID,
				cursed = cursed,
				hidden = hidden
			};
		}

		public override bool Equals(AttributeMod mod)
		{
			var other = mod as ItemAttributeModifier;
			return (object)other != null && other.sourceID == sourceID && other.cursed == cursed && other.Type == Type;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as AttributeMod);
		}

		public override int GetHashCode()
		{
			return sourceID.GetHashCode() ^ Type.GetHashCode() ^ (cursed ? 1 : 0);
		}

		public override BaseAttribute FromXml(XElement xml)
		{
			base.FromXml(xml);
			Type = xml.AttributeToString("type", "Final") == ModifierType.Base.ToString() ? ModifierType.Base : ModifierType.Final;
			sourceID = xml.AttributeToLong("sourceID", 0L);
			cursed = xml.AttributeToBool("cursed", false);
			hidden = xml.AttributeToBool("hidden", false);
			if (CurStacks < 1)
				CurStacks = 1;
			return this;
		}

		protected override XElement ToXml(string name, XElement xml)
		{
			xml = base.ToXml(name, xml);
			xml.Add(new XAttribute("type", Type.ToString()));
			xml.Add(new XAttribute("sourceID", sourceID));
			if (cursed)
				xml.Add(new XAttribute("cursed", true));
			if (hidden)
				xml.Add(new XAttribute("hidden", true));
			return xml;
		}
	}
}
