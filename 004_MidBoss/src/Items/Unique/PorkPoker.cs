/*
 * Defines a unique dagger whose Epic tier holds only the unique bonus. GenerateBonuses rolls
 * Epic-level dagger bonuses, removes every Epic entry, adds the beast-damage unique bonus under
 * Epic and hands the collection to ItemFactory.SetBonuses.
 */
using MidBoss.Entities;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Pork Poker")]
    public class PorkPoker : BaseDagger, IBonusGenerator
    {
        public class UniqueBonus : EquipmentUniqueBonus
        {
            /// <summary>
            /// Fixed at 0.5. In this class it only feeds the description, through ToPercentage with
            /// extra arguments.
            /// </summary>
            public double Multiplier { get { return 0.5; } }
            public UniqueBonus ()
                : base (UniqueBonusType.PorkPoker)
            {
            }
            
            #region IDescriptorEntry implementation
            public override string Description { get { return "Pork Poker deals " + Multiplier.ToPercentage (0, true) + " damage to Beasts."; } }
            #endregion
        }

        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_pork_poker"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_pork_poker"; } }
        public PorkPoker (long? id = null)
            : base (id)
        {
        }

        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateWeaponBonuses (itemRandom, EquipmentType.Dagger, ItemRarity.Epic, hazard, unidentified, cursed);
            // Removing first means the unique bonus replaces the Epic bonuses the factory rolled,
            // rather than joining them.
            bonuses.RemoveAll (ItemRarity.Epic);
            bonuses.Add (ItemRarity.Epic, new UniqueBonus () { Unidentified = unidentified });
      
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
