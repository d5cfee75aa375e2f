/*
 * Seven uncommon randomized weapon kinds, each weighted at half of Engine.Rarity.Uncommon with
 * integer truncation. Once a roll reaches this table, each kind is equally likely, one in seven,
 * and the table's Range is seven times that half.
 */
namespace MidBoss.Items.LootTables
{
    public class UncommonWeaponTable : LootTable
    {
        public UncommonWeaponTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonAxe>(Engine.Rarity.Uncommon / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonDagger>(Engine.Rarity.Uncommon / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonStaff>(Engine.Rarity.Uncommon / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonSword>(Engine.Rarity.Uncommon / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonTwoHandedSword>(Engine.Rarity.Uncommon / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonTwoHandedAxe>(Engine.Rarity.Uncommon / 2);
            Add<MidBoss.Items.Equipment.Randomized.RandomUncommonWand>(Engine.Rarity.Uncommon / 2);
        }
    }
}
