/*
 * Defines a unique fist weapon that carries two unique bonuses in place of the factory's Rare and
 * Epic bonuses. GenerateBonuses rolls fist weapon bonuses, clears both of those tiers, then files
 * GoreBonus under Rare and UnarmedBonus under Epic before calling ItemFactory.SetBonuses. No
 * Legendary bonus is added.
 */
using MidBoss.Entities;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Gore Fist")]
    public class GoreFist : BaseFistWeapon, IBonusGenerator
    {
        /// <summary>
        /// Like UnarmedBonus, this holds no effect code. It supplies only a UniqueBonusType and the
        /// tooltip.
        /// </summary>
        public class GoreBonus : EquipmentUniqueBonus
        {
            public GoreBonus () : base (UniqueBonusType.GoreFistGore)
            {
            }

            #region IDescriptorEntry implementation
            public override string Description
            {
                get
                {
                    return "Gore Fist makes your size count as huge for Gore's damage bonus.";
                }
            }
            #endregion
        }
        
        public class UnarmedBonus : EquipmentUniqueBonus
        {
            public UnarmedBonus ()
                : base (UniqueBonusType.GoreFistUnarmed)
            {
            }

            #region IDescriptorEntry implementation
            public override string Description
            {
                get
                {
                    return "Gore Fist counts as unarmed even when equipped.";
                }
            }
            #endregion
        }

        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_gore_fist"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_gore_fist"; } }
        
        public GoreFist (long? id = null)
            : base (id)
        {
        }
        
        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateWeaponBonuses (itemRandom, EquipmentType.FistWeapon, ItemRarity.Epic, hazard, unidentified, cursed);
            // Both tiers are cleared before the unique bonuses are added, so each tier ends with
            // the one unique entry, whatever the factory rolled there.
            bonuses.RemoveAll (ItemRarity.Epic);
            bonuses.RemoveAll (ItemRarity.Rare);
            // The rarity key decides which tier each bonus is filed under: Gore goes to Rare and
            // Unarmed goes to Epic.
            bonuses.Add (ItemRarity.Rare, new GoreBonus () { Unidentified = unidentified });
            bonuses.Add (ItemRarity.Epic, new UnarmedBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
