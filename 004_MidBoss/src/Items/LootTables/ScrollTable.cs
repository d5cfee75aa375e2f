/*
 * Identification scrolls only, at four times uncommon weight, which sets this table's Range when
 * it is nested.
 */
namespace MidBoss.Items.LootTables
{
    public class ScrollTable : LootTable
    {
        public ScrollTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Scrolls.IdentificationScroll>(Engine.Rarity.Uncommon * 4);
        }
    }
}
