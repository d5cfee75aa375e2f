/*
 * Loot table with no direct items: it nests the equipment tables from uncommon through unique,
 * then the rare general chest table and the global table.
 */
namespace MidBoss.Items.LootTables
{
    public class MajorChampionRandomTable : LootTable
    {
        public MajorChampionRandomTable() : base(true) { }

        protected override void AddEntries()
        {
            AddTable(new UncommonEquipmentTable());
            AddTable(new RareEquipmentTable());
            AddTable(new EpicEquipmentTable());
            AddTable(new LegendaryEquipmentTable());
            AddTable(new UniqueEquipmentTable());
            AddTable(new RareGeneralChestLoot());
            AddTable(new GlobalTable());
        }
    }
}
