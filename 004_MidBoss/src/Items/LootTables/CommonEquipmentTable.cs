/*
 * Common gear, split between the common weapon and common armor tables in proportion to their
 * Ranges.
 */
namespace MidBoss.Items.LootTables
{
    public class CommonEquipmentTable : LootTable
    {
        public CommonEquipmentTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new CommonWeaponTable());
            AddTable(new CommonArmorTable());
        }
    }
}
