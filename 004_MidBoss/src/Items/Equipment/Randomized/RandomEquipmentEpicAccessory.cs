/*
 * Epic accessory descriptors that each pin an AccessoryType of Amulet, Earring or Ring, along with
 * rarity Epic and type Accessory. The generic RandomEpicAccessory does not pin one.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
	/// <summary>
	/// These three classes match the common ones except that they return Epic as RarityCategory.
	/// </summary>
	public class RandomEpicAmulet : RandomAccessory
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Epic; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Accessory; }
		}

		/// <summary>
		/// This is Amulet here; the earring and ring classes differ only in this value.
		/// </summary>
		public override AccessoryType AccessoryType
		{
			get
			{
				return AccessoryType.Amulet;
			}
		}
    }

	public class RandomEpicEarring : RandomAccessory
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Epic; }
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

	public class RandomEpicRing : RandomAccessory
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Epic; }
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
