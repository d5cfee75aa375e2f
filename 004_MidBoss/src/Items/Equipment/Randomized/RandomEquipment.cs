/*
 * Base for loot descriptors, where each subclass fixes a rarity and an equipment type. CreateItem
 * hands this descriptor to ItemFactory.CreateEquipment, along with the caller's random source,
 * hazard and flags.
 */
using System;

namespace MidBoss.Items.Equipment.Randomized
{
    public abstract class RandomEquipment : IRandomEquipment, ILoot
    {
		public int Hazard { get; set; }
		public Random Random { get; set; }

		public abstract ItemRarity RarityCategory { get; }
		public abstract EquipmentType Type { get; }

		public IItem CreateItem(Random random, int hazard, bool unidentified, bool cursed)
		{
			return ItemFactory.CreateEquipment(random, this, hazard, unidentified, cursed);
		}
    }
}
