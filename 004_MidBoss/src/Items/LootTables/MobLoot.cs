/*
 * Mob drop table assembled from six nested tables: tomes, potions, scrolls, all equipment tiers,
 * rare miscellany and the global table.
 */
namespace MidBoss.Items.LootTables
{
    public class MobLoot : LootTable
    {
        public MobLoot() : base(true) { }

        protected override void AddEntries()
        {
            AddTable(new TomeTable());
            AddTable(new PotionTable());
            AddTable(new ScrollTable());
            AddTable(new EquipmentTable());
            AddTable(new RareMiscLoot());
            AddTable(new GlobalTable());
        }
    }
}
