/*
 * Seven common randomized weapon kinds at equal weight, each half of Engine.Rarity.Common. The
 * halving is integer division done per entry, so the table's Range is seven times Common / 2,
 * which falls short of 3.5 × Common when Common is odd.
 */
namespace MidBoss.Items.LootTables
{
    public class CommonWeaponTable : LootTable
    {
        public CommonWeaponTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonAxe>(Engine.Rarity.Common / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonDagger>(Engine.Rarity.Common / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonStaff>(Engine.Rarity.Common / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonSword>(Engine.Rarity.Common / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonTwoHandedSword>(Engine.Rarity.Common / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonTwoHandedAxe>(Engine.Rarity.Common / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonWand>(Engine.Rarity.Common / 2);
        }
    }
}
