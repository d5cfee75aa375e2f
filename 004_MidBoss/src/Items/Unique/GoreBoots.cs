/*
 * Defines unique heavy boots whose bonus list is reshaped after the usual heavy boots roll.
 * GenerateBonuses drops every Epic entry, puts a heavy-boots mastery bonus first under Rare, and
 * adds the unique kick bonus under Legendary before calling ItemFactory.SetBonuses.
 */
using MidBoss.Entities.Masteries;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Gore Boots")]
    public class GoreBoots : BaseHeavyBoots, IBonusGenerator
    {
        public class UniqueBonus : EquipmentUniqueBonus
        {
            #region IDescriptorEntry implementation
            public override string Description { get { return "Gore Boots double kick mastery proc chance."; } }
            #endregion
            
            public UniqueBonus ()
                : base (UniqueBonusType.GoreKick)
            {
            }
        }
        
        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_gore_boots"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_gore_boots"; } }
        
        public GoreBoots (long? id = null)
            : base (id)
        {
        }
        
        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateBootsBonuses (itemRandom, ItemRarity.Epic, hazard, unidentified, cursed, BootsType.Heavy);
            // Clears the Epic tier, so this item keeps none of the Epic bonuses produced by the
            // factory roll.
            bonuses.RemoveAll (ItemRarity.Epic);
            // Index 0 puts the mastery bonus ahead of all the others. Unlike the unique bonus, it
            // goes through RollUnidentCursed, which uses the same random source and the same flag
            // choices.
            bonuses.Insert (0, ItemRarity.Rare, ItemFactory.RollUnidentCursed (itemRandom, new EquipmentMasteryBonus (typeof(HeavyBootsMastery)), unidentified ? (double?)null : -1, cursed ? (double?)null : -1));
            bonuses.Add (ItemRarity.Legendary, new UniqueBonus () { Unidentified = unidentified });

            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
