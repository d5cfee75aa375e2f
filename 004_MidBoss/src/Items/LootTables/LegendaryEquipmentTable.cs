/*
 * Legendary gear, split between the legendary weapon and legendary armor tables by their Ranges.
 */
namespace MidBoss.Items.LootTables
{
    public class LegendaryEquipmentTable : LootTable
    {
        public LegendaryEquipmentTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new LegendaryWeaponTable());
            AddTable(new LegendaryArmorTable());
        }
    }
}
