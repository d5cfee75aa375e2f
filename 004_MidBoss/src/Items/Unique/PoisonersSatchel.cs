/*
 * Defines a unique accessory built on the generic accessory base rather than a ring or amulet
 * base, so it sets its own drop sound, stats category and weight. GenerateBonuses rolls Epic-level
 * accessory bonuses of type Other, appends the poison unique bonus under Legendary and passes them
 * to ItemFactory.SetBonuses.
 */
using MidBoss.Entities;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Poisoner's Satchel")]
    public class PoisonersSatchel : BaseAccessory, IBonusGenerator
    {
        public class UniqueBonus : EquipmentUniqueBonus
        {
            /// <summary>
            /// Constant 0.5. In this class it is used only to format the description through
            /// ToPercentage.
            /// </summary>
            public double Multiplier { get { return 0.5; } }
            public UniqueBonus ()
                : base (UniqueBonusType.PoisonersSatchel)
            {
            }
            
            #region IDescriptorEntry implementation
            public override string Description { get { return "Poisoner's Satchel increases poison damage inflicted by you by " + Multiplier.ToPercentage () + "."; } }
            #endregion
        }
        
        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_poisoners_satchel"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_poisoners_satchel"; } }
        public override string DropSoundResource { get { return "sound_drop_equipment"; } }
        public override string StatsCategory { get { return "Misc accessory"; } }
        /// <summary>
        /// The light weight is set explicitly here and replaces BaseAccessory's value for this
        /// item.
        /// </summary>
        public override ItemWeight Weight { get { return ItemWeight.Light; } }
        
        public PoisonersSatchel (long? id = null)
            : base (id)
        {
        }
        
        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateAccessoryBonuses (itemRandom, ItemRarity.Epic, hazard, unidentified, cursed, AccessoryType.Other);
            // Copies the unidentified flag onto the unique bonus so it matches the rolled bonuses.
            bonuses.Add (ItemRarity.Legendary, new UniqueBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
