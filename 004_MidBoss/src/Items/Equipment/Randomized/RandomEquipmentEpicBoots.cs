/*
 * Epic boots descriptors with a fixed BootsType of Heavy or Light, each returning rarity Epic and
 * type Boots. The generic RandomEpicBoots keeps Other instead.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
	public class RandomEpicHeavyBoots : RandomBoots
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Epic; }
		}

		public override EquipmentType Type
		{
			get { return EquipmentType.Boots; }
		}

		/// <summary>
		/// This is Heavy here; the light class below returns Light.
		/// </summary>
		public override BootsType BootsType
		{
			get { return BootsType.Heavy; }
		}
    }

	public class RandomEpicLightBoots : RandomBoots
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Epic; }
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
