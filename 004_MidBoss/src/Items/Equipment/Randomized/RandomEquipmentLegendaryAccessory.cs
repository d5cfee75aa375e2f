/*
 * Legendary accessory descriptors pinned to Amulet, Earring or Ring, each returning rarity
 * Legendary and type Accessory.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
	/// <summary>
	/// This matches RandomEpicAmulet and RandomCommonAmulet except for the Legendary rarity.
	/// </summary>
	public class RandomLegendaryAmulet : RandomAccessory
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Accessory; }
		}

		/// <summary>
		/// This override is what separates it from RandomLegendaryAccessory, which reports Other.
		/// </summary>
		public override AccessoryType AccessoryType
		{
			get
			{
				return AccessoryType.Amulet;
			}
		}
    }

	public class RandomLegendaryEarring : RandomAccessory
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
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

	/// <summary>
	/// Ring version; the three classes differ only in AccessoryType.
	/// </summary>
	public class RandomLegendaryRing : RandomAccessory
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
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
