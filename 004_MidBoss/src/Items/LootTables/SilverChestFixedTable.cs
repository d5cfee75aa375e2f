/*
 * Silver chest fixed drops: uncommon equipment counted twice and rare equipment three times
 * through repeated singleton tables, plus holy water at four times rare weight.
 */
namespace MidBoss.Items.LootTables
{
    public class SilverChestFixedTable : LootTable
    {
        public SilverChestFixedTable() : base(true) {}
        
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
