/*
 * Nests the tome, potion and scroll tables, the equipment tables from common through epic, then
 * the rare general chest and global tables; it adds no items directly.
 */
namespace MidBoss.Items.LootTables
{
    public class MinorChampionRandomTable : LootTable
    {
        public MinorChampionRandomTable() : base(true) { }

        protected override void AddEntries()
        {
            AddTable(new TomeTable());
            AddTable(new PotionTable());
            AddTable(new ScrollTable());
            AddTable(new CommonEquipmentTable());
            AddTable(new UncommonEquipmentTable());
            AddTable(new RareEquipmentTable());
            AddTable(new EpicEquipmentTable());
            AddTable(new RareGeneralChestLoot());
            AddTable(new GlobalTable());
        }
    }
}
