/*
 * Defines unique light boots. GenerateBonuses rolls Epic-level light boots bonuses from
 * ItemFactory, keeps them all, adds the ground-effect immunity unique bonus under Legendary and
 * passes the set to ItemFactory.SetBonuses.
 */
using MidBoss.Entities;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Swamp Boots")]
    public class SwampBoots : BaseLightBoots, IBonusGenerator
    {
        /// <summary>
        /// Holds no immunity code. It only passes its UniqueBonusType to the base constructor and
        /// supplies the tooltip text.
        /// </summary>
        public class UniqueBonus : EquipmentUniqueBonus
        {
            #region IDescriptorEntry implementation
            public override string Description { get { return "Swamp Boots make you immune to ground effects such as acid pools."; } }
            #endregion
            
            public UniqueBonus ()
                : base (UniqueBonusType.SwampBoots)
            {
            }
        }
        
        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_swamp_boots"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_swamp_boots"; } }
        public SwampBoots (long? id = null)
            : base (id)
        {
        }
        
        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateBootsBonuses (itemRandom, ItemRarity.Epic, hazard, unidentified, cursed, BootsType.Light);
            // The unidentified flag is copied so the unique bonus shares the identification state
            // passed to the factory roll.
            bonuses.Add (ItemRarity.Legendary, new UniqueBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
