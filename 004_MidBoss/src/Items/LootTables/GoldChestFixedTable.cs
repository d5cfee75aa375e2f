/*
 * Gold chest fixed drops: rare to unique equipment, or holy water at twice rare weight. Holy water
 * takes the low end of the range because direct entries are rolled first.
 */
namespace MidBoss.Items.LootTables
{
    public class GoldChestFixedTable : LootTable
    {
        public GoldChestFixedTable() : base(true) {}
        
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
