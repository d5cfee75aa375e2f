/*
 * Defines a unique fist weapon whose only Epic bonus is the unique one. GenerateBonuses rolls fist
 * weapon bonuses at Epic level, clears the Epic tier, adds the unique bonus there and passes the
 * collection to ItemFactory.SetBonuses. All other tiers are kept as rolled.
 */
using MidBoss.Entities;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Smash Fist")]
    public class SmashFist : BaseFistWeapon, IBonusGenerator
    {
        /// <summary>
        /// Carries only a UniqueBonusType and the tooltip text. Nothing in this class makes the
        /// weapon count as unarmed.
        /// </summary>
        public class UniqueBonus : EquipmentUniqueBonus
        {
            public UniqueBonus ()
                : base (UniqueBonusType.SmashFist)
            {
            }

            #region IDescriptorEntry implementation
            public override string Description
            {
                get
                {
                    return "Smash Fist counts as unarmed even when equipped.";
                }
            }
            #endregion
        }

        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_smash_fist"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_smash_fist"; } }
        
        public SmashFist (long? id = null)
            : base (id)
        {
        }
        
        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateWeaponBonuses (itemRandom, EquipmentType.FistWeapon, ItemRarity.Epic, hazard, unidentified, cursed);
            // Clears Epic so that the unique bonus added next is that tier's single entry.
            bonuses.RemoveAll (ItemRarity.Epic);
            bonuses.Add (ItemRarity.Epic, new UniqueBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
