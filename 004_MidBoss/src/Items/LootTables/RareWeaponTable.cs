/*
 * Seven rare randomized weapon kinds, each weighted at half of Engine.Rarity.Rare with integer
 * truncation. Once a roll reaches this table, each kind is equally likely, one in seven.
 */
namespace MidBoss.Items.LootTables
{
    public class RareWeaponTable : LootTable
    {
        public RareWeaponTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Equipment.Randomized.RandomRareAxe>(Engine.Rarity.Rare / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomRareDagger>(Engine.Rarity.Rare / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomRareStaff>(Engine.Rarity.Rare / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomRareSword>(Engine.Rarity.Rare / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomRareTwoHandedSword>(Engine.Rarity.Rare / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomRareTwoHandedAxe>(Engine.Rarity.Rare / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomRareWand>(Engine.Rarity.Rare / 2);
        }
    }
}
