/*
 * Random copper chest drops that mix tomes, potions, scrolls, common to rare equipment, rare chest
 * extras and the global table. Every part is a nested table, so each part's share is its Range
 * over the total. The tutorial version leaves out uncommon and rare equipment, the rare extras and
 * the global table.
 */
namespace MidBoss.Items.LootTables
{
    public class CopperChestRandomTable : LootTable, ITutorialScaledLoot
    {
        public CopperChestRandomTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new TomeTable());
            AddTable(new PotionTable());
            AddTable(new ScrollTable());
            
            AddTable(new CommonEquipmentTable());
            AddTable(new UncommonEquipmentTable());
            AddTable(new RareEquipmentTable());
            
            AddTable(new RareGeneralChestLoot());
            AddTable(new GlobalTable());
        }

        /// <summary>
        /// Swaps in the reduced tutorial table.
        /// </summary>
        public LootTable ScaleForTutorial()
        {
            return new TutorialCopperChestRandomTable();
        }
    }
    
    public class TutorialCopperChestRandomTable : LootTable
    {
        public TutorialCopperChestRandomTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new TomeTable());
            AddTable(new PotionTable());
            AddTable(new ScrollTable());
            
            AddTable(new CommonEquipmentTable());
        }
    }
}
