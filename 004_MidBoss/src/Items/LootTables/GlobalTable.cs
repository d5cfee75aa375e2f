/*
 * Loot table, built with a base flag of true, whose only entry is FloppyDisk at Unique rarity.
 */
namespace MidBoss.Items.LootTables
{
    public class GlobalTable : LootTable
    {
        public GlobalTable()
            : base(true)
        {

        }

        protected override void AddEntries()
        {
            this.Add<Items.FloppyDisk>(Engine.Rarity.Unique);
        }
    }
}
