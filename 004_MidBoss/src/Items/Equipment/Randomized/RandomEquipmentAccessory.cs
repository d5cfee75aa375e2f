/*
 * Accessory loot descriptors. RandomAccessory adds an AccessoryType that defaults to Other, and
 * each common subclass returns rarity Common, type Accessory and one of Earring, Amulet or Ring.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
	public abstract class RandomAccessory : RandomEquipment, IRandomAccessory
	{
		/// <summary>
		/// Subclasses that don't override this, such as RandomCommonAccessory, report Other.
		/// </summary>
		public virtual AccessoryType AccessoryType
		{
			get { return AccessoryType.Other; }
		}
    }

	/// <summary>
	/// Common earring descriptor; the amulet and ring classes below differ only in the
	/// AccessoryType they return.
	/// </summary>
	public class RandomCommonEarring : RandomAccessory
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Common; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Accessory; }
		}

		public override AccessoryType AccessoryType
		{
			get
			{
				return AccessoryType.Earring;
			}
		}
	}

	public class RandomCommonAmulet : RandomAccessory
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Common; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Accessory; }
		}

		public override AccessoryType AccessoryType
		{
			get
			{
				return AccessoryType.Amulet;
			}
		}
	}

	public class RandomCommonRing : RandomAccessory
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Common; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Accessory; }
		}

		public override AccessoryType AccessoryType
		{
			get
			{
				return AccessoryType.Ring;
			}
		}
	}
}
