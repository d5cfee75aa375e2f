/*
 * Common randomized armor, boots and shields at equal weight of one Engine.Rarity.Common each,
 * giving this table a Range of three times that constant.
 */
namespace MidBoss.Items.LootTables
{
    public class CommonArmorTable : LootTable
    {
        public CommonArmorTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonArmor>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonBoots>(Engine.Rarity.Common);
            Add<MidBoss.Items.Equipment.Randomized.RandomCommonShield>(Engine.Rarity.Common);
        }
    }
}
