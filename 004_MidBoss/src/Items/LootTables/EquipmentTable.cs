/*
 * Equipment loot table built only from nested tables, one per tier from common through unique,
 * each passed to AddTable as a fresh instance.
 */
namespace MidBoss.Items.LootTables
{
    public class EquipmentTable : LootTable
    {
        public EquipmentTable() : base(true) { }

        protected override void AddEntries()
        {
            AddTable(new CommonEquipmentTable());
            AddTable(new UncommonEquipmentTable());
            AddTable(new RareEquipmentTable());
            AddTable(new EpicEquipmentTable());
            AddTable(new LegendaryEquipmentTable());
            AddTable(new UniqueEquipmentTable());
        }
    }
}
