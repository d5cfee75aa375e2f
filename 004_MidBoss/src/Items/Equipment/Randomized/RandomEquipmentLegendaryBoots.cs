/*
 * Legendary boots descriptors fixed to Heavy or Light, each returning rarity Legendary and type
 * Boots. RandomLegendaryBoots keeps BootsType Other.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
	public class RandomLegendaryHeavyBoots : RandomBoots
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Boots; }
		}

		public override BootsType BootsType
		{
			get { return BootsType.Heavy; }
		}
    }

	/// <summary>
	/// Light version; it differs from the heavy class only in BootsType.
	/// </summary>
	public class RandomLegendaryLightBoots : RandomBoots
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Legendary; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Boots; }
		}

		public override BootsType BootsType
		{
			get { return BootsType.Light; }
		}
    }
}
