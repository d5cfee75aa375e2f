/*
 * Defines a unique sword whose factory-rolled Epic bonuses are swapped for a bonus against Undead.
 * GenerateBonuses rolls Epic-level sword bonuses, removes the Epic tier, adds the unique bonus
 * there and hands the result to ItemFactory.SetBonuses.
 */
using MidBoss.Entities;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Templar Longsword")]
    public class TemplarLongsword : BaseSword, IBonusGenerator
    {
        public class UniqueBonus : EquipmentUniqueBonus
        {
            /// <summary>
            /// Fixed at 0.5. Here it only shapes the description through ToPercentage.
            /// </summary>
            public double Multiplier { get { return 0.5; } }
            public UniqueBonus ()
                : base (UniqueBonusType.TemplarLongsword)
            {
            }
            
            #region IDescriptorEntry implementation
            public override string Description { get { return "Templar Longsword deals " + Multiplier.ToPercentage (0, true) + " damage to Undead."; } }
            #endregion
        }

        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_templar_longsword"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_templar_longsword"; } }
        public TemplarLongsword (long? id = null)
            : base (id)
        {
        }

        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateWeaponBonuses (itemRandom, EquipmentType.Sword, ItemRarity.Epic, hazard, unidentified, cursed);
            // Clearing Epic first leaves the unique bonus as that tier's only entry. Other tiers
            // keep what was rolled.
            bonuses.RemoveAll (ItemRarity.Epic);
            bonuses.Add (ItemRarity.Epic, new UniqueBonus () { Unidentified = unidentified });
      
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
