/*
 * Treasure pile drops weighted toward uncommon and rare gear by repeating those tables. Both
 * weapons and armor use three uncommon tables to two rare ones, and the pile adds potions twice,
 * tomes, scrolls, rare chest extras and the global table.
 */
namespace MidBoss.Items.LootTables
{
    public class TreasurePileLoot : LootTable, ITutorialScaledLoot
    {
        public TreasurePileLoot() : base(true) {}
        
        protected override void AddEntries()
        {
            AddTable(new UncommonWeaponTable());
            AddTable(new UncommonWeaponTable());
            AddTable(new UncommonWeaponTable());
            
            AddTable(new RareWeaponTable());
            AddTable(new RareWeaponTable());
            
            AddTable(new UncommonArmorTable());
            AddTable(new UncommonArmorTable());
            AddTable(new UncommonArmorTable());
            
            AddTable(new RareArmorTable());
            AddTable(new RareArmorTable());
            
            AddTable(new PotionTable());
            AddTable(new PotionTable());
            
            AddTable(new TomeTable());
            AddTable(new ScrollTable());
            
            AddTable(new RareGeneralChestLoot());
            AddTable(new GlobalTable());
        }
        
        /// <summary>
        /// The tutorial replacement is the full crate table rather than a reduced treasure table.
        /// </summary>
        public LootTable ScaleForTutorial()
        {
            return new CrateLoot();
        }
    }
}
