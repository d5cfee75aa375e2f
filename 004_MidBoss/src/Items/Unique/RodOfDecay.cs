/*
 * Defines a unique wand whose Epic tier is replaced by a unique bonus against Mechanical
 * creatures. GenerateBonuses rolls Epic-level wand bonuses, removes all Epic entries, adds the
 * unique bonus under Epic and passes the result to ItemFactory.SetBonuses.
 */
using MidBoss.Entities;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Rod of Decay")]
    public class RodOfDecay : BaseWand, IBonusGenerator
    {
        public class UniqueBonus : EquipmentUniqueBonus
        {
            /// <summary>
            /// Set to 0.5 and used here only to build the description text.
            /// </summary>
            public double Multiplier { get { return 0.5; } }
            public UniqueBonus ()
                : base (UniqueBonusType.RodOfDecay)
            {
            }
            
            #region IDescriptorEntry implementation
            public override string Description { get { return "Rod of Decay deals " + Multiplier.ToPercentage (0, true) + " damage to Mechanical creatures."; } }
            #endregion
        }
        
        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_rod_of_destruction"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_rod_of_destruction"; } }
        public RodOfDecay (long? id = null)
            : base (id)
        {
        }

        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateWeaponBonuses (itemRandom, EquipmentType.Wand, ItemRarity.Epic, hazard, unidentified, cursed);
            // Without this removal the unique bonus would sit beside the factory's Epic bonuses
            // instead of replacing them.
            bonuses.RemoveAll (ItemRarity.Epic);
            bonuses.Add (ItemRarity.Epic, new UniqueBonus () { Unidentified = unidentified });
      
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
