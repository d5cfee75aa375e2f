/*
 * Uncommon tier of the armor tables: randomized armor, boots, shield and accessory entries, every
 * one using the same Engine.Rarity.Uncommon value.
 */
using MidBoss.Items.Equipment.Randomized;

namespace MidBoss.Items.LootTables
{
    public class UncommonArmorTable : LootTable
    {
        public UncommonArmorTable() : base(true) { }

        protected override void AddEntries()
        {
            Add<RandomUncommonArmor>(Engine.Rarity.Uncommon);
            Add<RandomUncommonBoots>(Engine.Rarity.Uncommon);
            Add<RandomUncommonShield>(Engine.Rarity.Uncommon);
            Add<RandomUncommonAccessory>(Engine.Rarity.Uncommon);
        }
    }
}
