/*
 * Unique drops split across unique weapons, unique armor items and unique tomes, each weighted by
 * its table's Range.
 */
namespace MidBoss.Items.LootTables
{
    public class UniqueEquipmentTable : LootTable
    {
        public UniqueEquipmentTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new UniqueWeaponTable());
            AddTable(new UniqueArmorTable());
            AddTable(new UniqueTomeTable());
        }
    }
}
