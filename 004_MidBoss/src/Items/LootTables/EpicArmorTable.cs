/*
 * Loot table of four randomized epic equipment pieces (armor, boots, shield and accessory), each
 * registered through Add with the same Engine.Rarity.Epic value.
 */
using MidBoss.Items.Equipment.Randomized;

namespace MidBoss.Items.LootTables
{
    public class EpicArmorTable : LootTable
    {
        public EpicArmorTable() : base(true) { }

        protected override void AddEntries()
        {
            Add<RandomEpicArmor>(Engine.Rarity.Epic);
            Add<RandomEpicBoots>(Engine.Rarity.Epic);
            Add<RandomEpicShield>(Engine.Rarity.Epic);
            Add<RandomEpicAccessory>(Engine.Rarity.Epic);
        }
    }
}
