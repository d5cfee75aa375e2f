/*
 * Defines a unique ring that rolls Epic-level ring accessory bonuses, adds a Blink-targeting
 * unique bonus under Legendary and passes them to ItemFactory.SetBonuses.
 */
using MidBoss.Entities;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Temporal Ring")]
    public class TemporalRing : BaseRing, IBonusGenerator
    {
        /// <summary>
        /// A public mana cost shown in the bonus description. Because it is a const, its value is
        /// fixed at compile time and copied into any code that reads it.
        /// </summary>
        public const int TargetedBlinkCost = 20;

        public class UniqueBonus : EquipmentUniqueBonus
        {
            public UniqueBonus ()
                : base (UniqueBonusType.TemporalRing)
            {
            }
            
            #region IDescriptorEntry implementation
            /// <summary>
            /// Reads the outer class's constant, so changing TargetedBlinkCost also changes this
            /// text.
            /// </summary>
            public override string Description { get { return "Temporal Ring allows you to target the Blink ability. Targeted teleportation costs " + TargetedBlinkCost + " mana."; } }
            #endregion
        }
        
        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_temporal_ring"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_temporal_ring"; } }
        public TemporalRing (long? id = null)
            : base (id)
        {
        }

        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateAccessoryBonuses (itemRandom, ItemRarity.Epic, hazard, unidentified, cursed, AccessoryType.Ring);
            bonuses.Add (ItemRarity.Legendary, new UniqueBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
