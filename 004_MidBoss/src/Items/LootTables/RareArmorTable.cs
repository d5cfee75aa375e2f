/*
 * Four randomized rare equipment pieces (armor, boots, shield and accessory), each added to the
 * table with Engine.Rarity.Rare.
 */
using MidBoss.Items.Equipment.Randomized;

namespace MidBoss.Items.LootTables
{
    public class RareArmorTable : LootTable
    {
        public RareArmorTable() : base(true) { }

        protected override void AddEntries()
        {
            Add<RandomRareArmor>(Engine.Rarity.Rare);
            Add<RandomRareBoots>(Engine.Rarity.Rare);
            Add<RandomRareShield>(Engine.Rarity.Rare);
            Add<RandomRareAccessory>(Engine.Rarity.Rare);
        }
    }
}
