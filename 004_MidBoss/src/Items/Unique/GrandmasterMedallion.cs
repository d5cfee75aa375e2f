/*
 * Defines a unique amulet made of an Epic-level amulet accessory roll from ItemFactory plus the
 * Grandmaster unique bonus under Legendary, all passed to ItemFactory.SetBonuses.
 */
using MidBoss.Entities;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Grandmaster Medallion")]
    public class GrandmasterMedallion : BaseAmulet, IBonusGenerator
    {
        /// <summary>
        /// Has no logic of its own. The doubling described in its text is not computed here; it is
        /// only identified by UniqueBonusType.Grandmaster.
        /// </summary>
        public class UniqueBonus : EquipmentUniqueBonus
        {
            #region IDescriptorEntry implementation
            public override string Description { get { return "Grandmaster Medallion doubles item mastery proc chances."; } }
            #endregion
            
            public UniqueBonus ()
                : base (UniqueBonusType.Grandmaster)
            {
            }
        }
        
        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_grandmaster_medallion"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_grandmaster_medallion"; } }
        
        public GrandmasterMedallion (long? id = null)
            : base (id)
        {
        }
        
        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateAccessoryBonuses (itemRandom, ItemRarity.Epic, hazard, unidentified, cursed, AccessoryType.Amulet);
            // Keeps this bonus's unidentified state in line with the rest of the roll. The factory
            // roll is left untouched, so the item keeps every bonus it produced.
            bonuses.Add (ItemRarity.Legendary, new UniqueBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
