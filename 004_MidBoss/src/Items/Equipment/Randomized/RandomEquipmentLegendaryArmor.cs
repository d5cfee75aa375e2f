/*
 * Legendary armor descriptors for cloth, leather and plate, each returning rarity Legendary, type
 * Armor and its own ArmorType.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
	/// <summary>
	/// Each class here names a material, unlike the generic RandomLegendaryArmor, which keeps
	/// ArmorType Other.
	/// </summary>
	public class RandomLegendaryClothArmor : RandomArmor
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Armor; }
		}

		public override ArmorType ArmorType
		{
			get { return ArmorType.Cloth; }
		}
    }

	public class RandomLegendaryLeatherArmor : RandomArmor
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Armor; }
		}

		public override ArmorType ArmorType
		{
			get { return ArmorType.Leather; }
		}
    }

	/// <summary>
	/// Plate version; it matches RandomEpicPlateArmor except for the rarity.
	/// </summary>
	public class RandomLegendaryPlateArmor : RandomArmor
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Armor; }
		}

		public override ArmorType ArmorType
		{
			get { return ArmorType.Plate; }
		}
    }
}
