/*
 * Gear drawn from the uncommon through unique equipment tables, with no common tier; each tier's
 * share is its table's Range over the sum of all five.
 */
namespace MidBoss.Items.LootTables
{
    public class FirstMobKillTable : LootTable
    {
        public FirstMobKillTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new UncommonEquipmentTable());
            AddTable(new RareEquipmentTable());
            AddTable(new EpicEquipmentTable());
            AddTable(new LegendaryEquipmentTable());
            AddTable(new UniqueEquipmentTable());
        }
    }
}
