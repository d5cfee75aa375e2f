/*
 * Epic gear, split between the epic weapon and epic armor tables by their Ranges.
 */
namespace MidBoss.Items.LootTables
{
    public class EpicEquipmentTable : LootTable
    {
        public EpicEquipmentTable() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new EpicWeaponTable());
            AddTable(new EpicArmorTable());
        }
    }
}
