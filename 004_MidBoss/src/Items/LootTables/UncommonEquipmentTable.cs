/*
 * Uncommon gear, split between the uncommon weapon and uncommon armor tables by their Ranges.
 */
namespace MidBoss.Items.LootTables
{
    public class UncommonEquipmentTable : LootTable
    {
        public UncommonEquipmentTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new UncommonWeaponTable());
            AddTable(new UncommonArmorTable());
        }
    }
}
