/*
 * Defines the four item types as shared instances over a FlexEnum string value, and compares them
 * to strings case-insensitively under the invariant culture.
 */
using System;
using System.Globalization;
using Galsavel.Framework;
namespace MidBoss.Items
{
	public class ItemType : FlexEnum<ItemType>, IComparable<string>, IComparable
	{
		public static readonly ItemType Consumable = new ItemType("Consumable");
		public static readonly ItemType Equippable = new ItemType("Equippable");
		public static readonly ItemType None = new ItemType("None");
		public static readonly ItemType Upgrade = new ItemType("Upgrade");

		/// <summary>
		/// Takes Consumable's value as its default.
		/// </summary>
		public ItemType() : base(ItemType.Consumable.Value)
		{

		}

		private ItemType(string value) : base(value)
		{

		}

		#region IComparable Implementation

		// Same as IComparable.CompareTo, but received a typed argument.
		public int CompareTo(string other)
		{
			return String.Compare(this.Value, other, true, CultureInfo.InvariantCulture);
		}

		// Same as IComparable.CompareTo, but received an untyped object.
		public int CompareTo(object obj)
		{
			// Any argument that is not a string, including null, compares as the empty string.
			var val = obj as string;
			return CompareTo(val ?? "");
		}

		#endregion
	}
}
