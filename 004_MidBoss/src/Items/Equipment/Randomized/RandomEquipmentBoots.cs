/*
 * Boots loot descriptors. RandomBoots adds a BootsType that defaults to Other, and the two common
 * classes report rarity Common, type Boots and either Light or Heavy.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
    public abstract class RandomBoots : RandomEquipment, IRandomBoots
    {
		/// <summary>
		/// This is returned by boots descriptors that pick no type, such as RandomEpicBoots and
		/// RandomLegendaryBoots.
		/// </summary>
		public virtual BootsType BootsType
		{
			get { return BootsType.Other; }
		}
    }

	public class RandomCommonLightBoots : RandomBoots
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Common; }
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

	public class RandomCommonHeavyBoots : RandomBoots
	{
		public override ItemRarity RarityCategory
		{
			get { return ItemRarity.Common; }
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
}
