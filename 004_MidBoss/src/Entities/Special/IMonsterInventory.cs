/*
 * Contract for monsters carrying an Inventory, with an item-use flag and item and potion use
 * chances.
 */
using MidBoss.PC;
using System;

namespace MidBoss.Entities.Special
{
    public interface IMonsterInventory
    {
        Inventory Inventory { get; }
        Boolean CanUseItems { get; }
        Double ItemUseChance { get; }
        Double PotionUseChance { get; }
    }
}
