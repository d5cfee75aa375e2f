/*
 * Defines unique cloth armor. GenerateBonuses rolls Epic-level cloth armor bonuses, adds a unique
 * bonus about Dive Attack range under Legendary and passes the set to ItemFactory.SetBonuses.
 */
using MidBoss.Entities.Attributes;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Winged Cape")]
    public class WingedCape : BaseClothArmor, IBonusGenerator
    {
        /// <summary>
        /// No range change is made here. The class only provides its UniqueBonusType and tooltip.
        /// </summary>
        public class UniqueBonus : EquipmentUniqueBonus
        {
            public UniqueBonus ()
                : base (UniqueBonusType.WingedCape)
            {
            }
            
            #region IDescriptorEntry implementation
            public override string Description { get { return "Winged Cape increases Dive Attack range by 1."; } }
            #endregion
        }
        
        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_winged_cape"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_winged_cape"; } }
        
        public WingedCape (long? id = null)
            : base (id)
        {
        }
        
        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            // A single random source from GetRandom serves the whole factory roll. The unique
            // bonus added afterwards draws nothing from it.
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateArmorBonuses (itemRandom, ItemRarity.Epic, hazard, unidentified, cursed, ArmorType.Cloth);
            bonuses.Add (ItemRarity.Legendary, new UniqueBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
