/*
 * Seven epic randomized weapon kinds, each weighted at half of Engine.Rarity.Epic with integer
 * truncation. Once a roll reaches this table, each kind is equally likely, one in seven.
 */
namespace MidBoss.Items.LootTables
{
    public class EpicWeaponTable : LootTable
    {
        public EpicWeaponTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicAxe>(Engine.Rarity.Epic / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicDagger>(Engine.Rarity.Epic / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicStaff>(Engine.Rarity.Epic / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicSword>(Engine.Rarity.Epic / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicTwoHandedSword>(Engine.Rarity.Epic / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicTwoHandedAxe>(Engine.Rarity.Epic / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomEpicWand>(Engine.Rarity.Epic / 2);
        }
    }
}
