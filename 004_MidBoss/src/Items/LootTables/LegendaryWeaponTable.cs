/*
 * Lists seven randomized legendary weapon kinds, each added with half of Engine.Rarity.Legendary.
 * The halving is integer division, so an odd Legendary value rounds down; for example, 5 gives 2.
 */
using MidBoss.Items.Equipment.Randomized;

namespace MidBoss.Items.LootTables
{
    public class LegendaryWeaponTable : LootTable
    {
        public LegendaryWeaponTable() : base(true) { }

        protected override void AddEntries()
        {
            Add<RandomLegendaryAxe>(Engine.Rarity.Legendary / 2);
            Add<RandomLegendaryDagger>(Engine.Rarity.Legendary / 2);
            Add<RandomLegendaryStaff>(Engine.Rarity.Legendary / 2);
            Add<RandomLegendarySword>(Engine.Rarity.Legendary / 2);
            Add<RandomLegendaryTwoHandedSword>(Engine.Rarity.Legendary / 2);
            Add<RandomLegendaryTwoHandedAxe>(Engine.Rarity.Legendary / 2);
            Add<RandomLegendaryWand>(Engine.Rarity.Legendary / 2);
        }
    }
}
