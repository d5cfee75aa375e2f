/*
 * Chooses which equipment sub-tables a chest draws from, based only on the rarity passed to the
 * constructor: one table for Epic and below, three for Legendary or higher.
 */
namespace MidBoss.Items.LootTables
{
    public class AdamantineChestFixedTable : LootTable
    {
        private ItemRarity rarity;
        
        public AdamantineChestFixedTable(ItemRarity rarity)
        {
            // The field is assigned before Init(false) is called, so anything that reads rarity
            // during that call sees the constructor argument.
            this.rarity = rarity;
            
            Init(false);
        }
        
        protected override void AddEntries()
        {
            // Because this is a >= comparison, any rarity ranked above Legendary also lands here.
            if (rarity >= ItemRarity.Legendary)
            {
                AddTable(new EpicEquipmentTable());
                AddTable(new LegendaryEquipmentTable());
                AddTable(new UniqueEquipmentTable());
            }
            else if (rarity == ItemRarity.Epic)
            {
                AddTable(new EpicEquipmentTable());
            }
            else if (rarity == ItemRarity.Rare)
            {
                AddTable(new RareEquipmentTable());
            }
            else if (rarity == ItemRarity.Uncommon)
            {
                AddTable(new UncommonEquipmentTable());
            }
            else
            {
                // Any rarity not matched above, such as Common, gets the common table.
                AddTable(new CommonEquipmentTable());
            }
        }
    }
}
