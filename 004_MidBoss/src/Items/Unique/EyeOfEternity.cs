/*
 * Defines a unique amulet whose bonuses are an Epic-level amulet accessory roll plus one unique
 * bonus filed under Legendary. GenerateBonuses builds the collection from ItemFactory, appends the
 * nested UniqueBonus and hands the result, together with this item, to ItemFactory.SetBonuses.
 */
using MidBoss.Entities;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Eye of Eternity")]
    public class EyeOfEternity : BaseAmulet, IBonusGenerator
    {
        /// <summary>
        /// Contains no code for the stun itself. It only passes its UniqueBonusType to the base
        /// constructor and supplies the tooltip text.
        /// </summary>
        public class UniqueBonus : EquipmentUniqueBonus
        {
            #region IDescriptorEntry implementation
            public override string Description { get { return "When Fear hits, Eye of Eternity stuns your target."; } }
            #endregion
            
            public UniqueBonus ()
                : base (UniqueBonusType.EyeOfEternity)
            {
            }
        }
        
        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_eye_of_eternity"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_eye_of_eternity"; } }
        public EyeOfEternity (long? id = null)
            : base (id)
        {
        }

        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateAccessoryBonuses (itemRandom, ItemRarity.Epic, hazard, unidentified, cursed, AccessoryType.Amulet);
            // Copies the unidentified flag so the unique bonus matches the state given to the
            // factory-rolled bonuses.
            bonuses.Add (ItemRarity.Legendary, new UniqueBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
