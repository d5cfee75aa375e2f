/*
 * Crate drops built almost entirely from repeated nested tables. Adding the same table type
 * several times is how weight is multiplied: each instance after the first shares the first
 * instance's entries, yet each one is counted separately in Range. Three common weapon tables
 * therefore give common weapons three times that table's Range. The tutorial variant keeps common
 * weapons, common armor, one potion table and scrolls.
 */
namespace MidBoss.Items.LootTables
{
    public class CrateLoot : LootTable, ITutorialScaledLoot
    {
        public CrateLoot() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new CommonWeaponTable());
            AddTable(new CommonWeaponTable());
            AddTable(new CommonWeaponTable());
            
            AddTable(new UncommonWeaponTable());
            AddTable(new UncommonWeaponTable());
            
            AddTable(new CommonArmorTable());
            AddTable(new CommonArmorTable());
            AddTable(new CommonArmorTable());
            
            AddTable(new UncommonArmorTable());
            AddTable(new UncommonArmorTable());
            
            AddTable(new PotionTable());
            AddTable(new PotionTable());
            
            AddTable(new ScrollTable());
            
            AddTable(new GlobalTable());
        }
        
        /// <summary>
        /// Returns the tutorial crate table.
        /// </summary>
        public LootTable ScaleForTutorial()
        {
            return new TutorialCrateLoot();
        }
    }
    
    public class TutorialCrateLoot : LootTable
    {
        public TutorialCrateLoot() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new CommonWeaponTable());
            AddTable(new CommonWeaponTable());
            AddTable(new CommonWeaponTable());
            
            AddTable(new CommonArmorTable());
            AddTable(new CommonArmorTable());
            AddTable(new CommonArmorTable());
            
            AddTable(new PotionTable());
            
            AddTable(new ScrollTable());
        }
    }
}
