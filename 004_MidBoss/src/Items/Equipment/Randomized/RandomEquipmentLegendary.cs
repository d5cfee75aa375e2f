/*
 * Generic Legendary loot descriptors for accessories, armor, boots and shields. Each fixes rarity
 * and equipment type but leaves any subtype at its base default.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
	/// <summary>
	/// It reports AccessoryType Other, since there is no override here.
	/// </summary>
	public class RandomLegendaryAccessory : RandomAccessory
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Accessory; }
		}
    }

	public class RandomLegendaryArmor : RandomArmor
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Armor; }
		}
    }

	public class RandomLegendaryBoots : RandomBoots
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Boots; }
		}
    }

	/// <summary>
	/// It is built on RandomEquipment directly, so like the other shield descriptors it has no
	/// subtype property.
	/// </summary>
	public class RandomLegendaryShield : RandomEquipment
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Shield; }
		}
    }
}
