/*
 * Adds the uncommon equipment table twice and the rare one three times, each as a separate
 * instance, plus HolyWater at four times Engine.Rarity.Rare.
 */
namespace MidBoss.Items.LootTables
{
    public class MinorChampionFixedTable : LootTable
    {
        public MinorChampionFixedTable() : base(true) { }

        protected override void AddEntries()
        {
            AddTable(new UncommonEquipmentTable());
            AddTable(new UncommonEquipmentTable());
            AddTable(new RareEquipmentTable());
            AddTable(new RareEquipmentTable());
            AddTable(new RareEquipmentTable());
            Add<HolyWater>(Engine.Rarity.Rare * 4);
        }
    }
}
