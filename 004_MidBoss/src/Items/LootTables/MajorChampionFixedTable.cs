/*
 * Combines the rare, epic, legendary and unique equipment tables with a HolyWater entry whose
 * rarity value is twice Engine.Rarity.Rare.
 */
namespace MidBoss.Items.LootTables
{
    public class MajorChampionFixedTable : LootTable
    {
        public MajorChampionFixedTable() : base(true) { }

        protected override void AddEntries()
        {
            AddTable(new RareEquipmentTable());
            AddTable(new EpicEquipmentTable());
            AddTable(new LegendaryEquipmentTable());
            AddTable(new UniqueEquipmentTable());
            Add<HolyWater>(Engine.Rarity.Rare * 2);
        }
    }
}
