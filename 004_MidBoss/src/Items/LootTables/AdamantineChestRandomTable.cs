/*
 * Maps a rarity to a spread of neighbouring equipment tiers rather than a single one, then appends
 * the same two general tables whatever the rarity. As in the fixed table, the rarity is stored
 * before Init(false) is called.
 */
namespace MidBoss.Items.LootTables
{
    public class AdamantineChestRandomTable : LootTable
    {
        private ItemRarity rarity;
        
        public AdamantineChestRandomTable(ItemRarity rarity)
        {
            this.rarity = rarity;
            
            Init(false);
        }
        
        protected override void AddEntries()
        {
            // The Epic branch adds these same five tables, so Epic and Legendary-or-higher produce
            // identical entries; the >= comparison also catches any rarity ranked above Legendary.
            if (rarity >= ItemRarity.Legendary)
            {
                AddTable(new UncommonEquipmentTable());
                AddTable(new RareEquipmentTable());
                AddTable(new EpicEquipmentTable());
                AddTable(new LegendaryEquipmentTable());
                AddTable(new UniqueEquipmentTable());
            }
            else if (rarity == ItemRarity.Epic)
            {
                AddTable(new UncommonEquipmentTable());
                AddTable(new RareEquipmentTable());
                AddTable(new EpicEquipmentTable());
                AddTable(new LegendaryEquipmentTable());
                AddTable(new UniqueEquipmentTable());
            }
            else if (rarity == ItemRarity.Rare)
            {
                AddTable(new UncommonEquipmentTable());
                AddTable(new RareEquipmentTable());
                AddTable(new EpicEquipmentTable());
            }
            else if (rarity == ItemRarity.Uncommon)
            {
                AddTable(new CommonEquipmentTable());
                AddTable(new UncommonEquipmentTable());
                AddTable(new RareEquipmentTable());
            }
            else
            {
                // Common, and anything else the branches above don't match, gets only the common
                // and uncommon tables.
                AddTable(new CommonEquipmentTable());
                AddTable(new UncommonEquipmentTable());
            }
            
            // These two sit outside the if-chain, so they are added last for every rarity.
            AddTable(new RareGeneralChestLoot());
            AddTable(new GlobalTable());
        }
    }
}
