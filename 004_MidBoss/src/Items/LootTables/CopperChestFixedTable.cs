/*
 * Copper chest fixed drops: common or uncommon equipment through nested tables, or holy water at
 * rare weight. The tutorial variant keeps common equipment only.
 */
namespace MidBoss.Items.LootTables
{
    public class CopperChestFixedTable : LootTable, ITutorialScaledLoot
    {
        public CopperChestFixedTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new CommonEquipmentTable());
            AddTable(new UncommonEquipmentTable());
            // Although added last, holy water takes the start of the range, because a table's own
            // entries are checked before its nested tables.
            Add<HolyWater>(Engine.Rarity.Rare);
        }
        
        /// <summary>
        /// Returns the common-equipment-only tutorial table.
        /// </summary>
        public LootTable ScaleForTutorial()
        {
            return new TutorialCopperChestFixedTable();
        }
    }
    
    public class TutorialCopperChestFixedTable : LootTable
    {
        public TutorialCopperChestFixedTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new CommonEquipmentTable());
        }
    }
}
