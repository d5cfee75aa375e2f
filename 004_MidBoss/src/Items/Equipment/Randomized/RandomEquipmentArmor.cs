/*
 * Armor and shield loot descriptors of Common rarity. RandomArmor adds an ArmorType that defaults
 * to Other, and the plate, leather and cloth classes pin a material. RandomCommonArmor keeps
 * Other, and the accessory and shield classes derive from other bases.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
	public abstract class RandomArmor : RandomEquipment, IRandomArmor
	{
		/// <summary>
		/// This is the default for armor descriptors that pick no material, as RandomCommonArmor
		/// does.
		/// </summary>
		public virtual ArmorType ArmorType
		{
			get { return ArmorType.Other; }
		}
    }

	/// <summary>
	/// Each of these three descriptors returns Common, Armor and one material, so only the
	/// ArmorType differs between them.
	/// </summary>
	public class RandomCommonPlateArmor : RandomArmor
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Common; }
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

	public class RandomCommonLeatherArmor : RandomArmor
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Common; }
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

	public class RandomCommonClothArmor : RandomArmor
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Common; }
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

	/// <summary>
	/// This accessory descriptor has no AccessoryType override, so it reports Other.
	/// </summary>
	public class RandomCommonAccessory : RandomAccessory
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Common; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Accessory; }
		}
    }

	/// <summary>
	/// It derives straight from RandomEquipment, so it has neither an ArmorType nor an
	/// AccessoryType.
	/// </summary>
	public class RandomCommonShield : RandomEquipment
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Common; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Shield; }
		}
    }

	public class RandomCommonArmor : RandomArmor
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Common; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Armor; }
		}
    }
}
