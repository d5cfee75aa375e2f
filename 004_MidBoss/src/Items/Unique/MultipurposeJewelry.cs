/*
 * Defines a unique ring that rolls Epic-level ring accessory bonuses and adds a unique bonus under
 * Legendary. Its StatsCategory override reports it as a misc accessory instead of whatever the
 * ring base reports.
 */
using MidBoss.Entities;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Multipurpose Jewelry")]
    public class MultipurposeJewelry : BaseRing, IBonusGenerator
    {
        /// <summary>
        /// Only a marker plus text. Counting as a ring, an earring and an amulet is not enforced
        /// anywhere in this class.
        /// </summary>
        public class UniqueBonus : EquipmentUniqueBonus
        {
            #region IDescriptorEntry implementation
            public override string Description { get { return "This Multipurpose Jewelry counts as a ring, an earring, and an amulet for item masteries."; } }
            #endregion
            
            public UniqueBonus ()
                : base (UniqueBonusType.MultipurposeJewelry)
            {
            }
        }
        
        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_multipurpose_jewelry"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_multipurpose_jewelry"; } }
        public override string StatsCategory { get { return "Misc accessory"; } }
        
        public MultipurposeJewelry (long? id = null)
            : base (id)
        {
        }
        
        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            // The bonuses are rolled as a ring, even though the bonus text says the item counts as
            // other accessory kinds for masteries.
            var bonuses = ItemFactory.CreateAccessoryBonuses (itemRandom, ItemRarity.Epic, hazard, unidentified, cursed, AccessoryType.Ring);
            bonuses.Add (ItemRarity.Legendary, new UniqueBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
