/*
 * Rare gear, split between the rare weapon and rare armor tables by their Ranges.
 */
namespace MidBoss.Items.LootTables
{
    public class RareEquipmentTable : LootTable
    {
        public RareEquipmentTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new RareWeaponTable());
            AddTable(new RareArmorTable());
        }
    }
}
