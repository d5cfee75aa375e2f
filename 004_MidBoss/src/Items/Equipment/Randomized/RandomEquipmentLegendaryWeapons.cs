/*
 * Legendary weapon descriptors for axe, dagger, staff and sword. Each derives straight from
 * RandomEquipment and fixes only rarity Legendary and an EquipmentType, with no subtype property.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
	/// <summary>
	/// Only the Type value separates these four classes, and each inherits CreateItem unchanged.
	/// </summary>
	public class RandomLegendaryAxe : RandomEquipment
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Axe; }
		}
    }

	public class RandomLegendaryDagger : RandomEquipment
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Dagger; }
		}
    }

	public class RandomLegendaryStaff : RandomEquipment
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Staff; }
		}
    }

	/// <summary>
	/// Among these descriptors, only this class returns EquipmentType.Sword.
	/// </summary>
	public class RandomLegendarySword : RandomEquipment
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Sword; }
		}
    }
}
