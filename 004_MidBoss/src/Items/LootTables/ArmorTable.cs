/*
 * Armor drops drawn only through six nested per-rarity armor tables, so each tier's chance is that
 * table's Range over the sum of all six. The tutorial variant nests the common armor table alone.
 */
namespace MidBoss.Items.LootTables
{
    public class ArmorTable : LootTable, ITutorialScaledLoot
    {
        public ArmorTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new CommonArmorTable());
            AddTable(new UncommonArmorTable());
            AddTable(new RareArmorTable());
            AddTable(new EpicArmorTable());
            AddTable(new LegendaryArmorTable());
            AddTable(new UniqueArmorTable());
        }
        
        /// <summary>
        /// Returns the tutorial table that holds the common tier only.
        /// </summary>
        public LootTable ScaleForTutorial()
        {
            return new TutorialArmorTable();
        }
    }
    
    public class TutorialArmorTable : LootTable
    {
        public TutorialArmorTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new CommonArmorTable());
        }
    }
}
