/*
 * Generic Epic loot descriptors for accessories, armor, boots and shields, each fixing only rarity
 * and equipment type.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
	/// <summary>
	/// There is no AccessoryType override, so it reports Other from RandomAccessory.
	/// </summary>
	public class RandomEpicAccessory : RandomAccessory
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Epic; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Accessory; }
		}
    }

	/// <summary>
	/// This likewise reports ArmorType Other, and the boots class below reports BootsType Other.
	/// </summary>
	public class RandomEpicArmor : RandomArmor
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Epic; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Armor; }
		}
    }

	public class RandomEpicBoots : RandomBoots
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Epic; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Boots; }
		}
    }

	/// <summary>
	/// It derives from RandomEquipment directly, so it has no subtype property.
	/// </summary>
	public class RandomEpicShield : RandomEquipment
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Epic; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Shield; }
		}
    }
}
