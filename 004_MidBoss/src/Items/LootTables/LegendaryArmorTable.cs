/*
 * Legendary counterpart of the armor tables: four randomized pieces (armor, boots, shield and
 * accessory), all added with the unchanged Engine.Rarity.Legendary value.
 */
using MidBoss.Items.Equipment.Randomized;

namespace MidBoss.Items.LootTables
{
    public class LegendaryArmorTable : LootTable
    {
        public LegendaryArmorTable() : base(true) { }

        protected override void AddEntries()
        {
            Add<RandomLegendaryArmor>(Engine.Rarity.Legendary);
            Add<RandomLegendaryBoots>(Engine.Rarity.Legendary);
            Add<RandomLegendaryShield>(Engine.Rarity.Legendary);
            Add<RandomLegendaryAccessory>(Engine.Rarity.Legendary);
        }
    }
}
