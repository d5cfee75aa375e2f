/*
 * Gold chest random drops: uncommon through unique equipment, the rare chest extras and the global
 * table, all nested, so each chance is that table's Range divided by the sum of all seven.
 */
namespace MidBoss.Items.LootTables
{
    public class GoldChestRandomTable : LootTable
    {
        public GoldChestRandomTable() : base(true) {}
        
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
