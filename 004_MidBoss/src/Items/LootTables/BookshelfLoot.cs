/*
 * Bookshelf drops made of scrolls, unique tomes and the global table, each nested table weighted
 * by its own Range. The tutorial variant keeps scrolls only.
 */
namespace MidBoss.Items.LootTables
{
    public class BookshelfLoot : LootTable, ITutorialScaledLoot
    {
        public BookshelfLoot() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new ScrollTable());
            AddTable(new UniqueTomeTable());
            AddTable(new GlobalTable());
        }
        
        public LootTable ScaleForTutorial()
        {
            return new TutorialBookshelfLoot();
        }
    }
    
    public class TutorialBookshelfLoot : LootTable
    {
        public TutorialBookshelfLoot() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new ScrollTable());
        }
        
        /// <summary>
        /// Returns another instance of this same tutorial type, which reuses the registered
        /// entries.
        /// </summary>
        public LootTable ScaleForTutorial()
        {
            return new TutorialBookshelfLoot();
        }
    }
}
