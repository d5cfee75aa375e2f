/*
 * Epic armor descriptors with a fixed material of cloth, leather or plate, each returning rarity
 * Epic and type Armor.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
	/// <summary>
	/// It overrides ArmorType, so unlike RandomEpicArmor it does not report the Other default.
	/// </summary>
	public class RandomEpicClothArmor : RandomArmor
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Epic; }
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

	public class RandomEpicLeatherArmor : RandomArmor
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Epic; }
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
	/// Plate version; the three classes differ only in the ArmorType value.
	/// </summary>
	public class RandomEpicPlateArmor : RandomArmor
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Epic; }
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
