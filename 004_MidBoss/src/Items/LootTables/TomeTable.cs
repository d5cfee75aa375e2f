/*
 * Random tomes only, at four times uncommon weight, which makes up this table's whole Range.
 */
namespace MidBoss.Items.LootTables
{
    public class TomeTable : LootTable
    {
        public TomeTable() : base(true) {}
        
        protected override void AddEntries()
        {
            Add<MidBoss.Items.Tomes.RandomTome>(Engine.Rarity.Uncommon * 4);
        }
    }
}
