/*
 * Defines a unique shield that adds melee damage to a normal Epic-level shield roll.
 * GenerateBonuses takes the ItemFactory shield bonuses and rolls a minimum and a maximum melee
 * damage boost at a raised hazard. It files both boosts under Common as unnamed bonuses, adds the
 * unique bonus under Legendary and calls ItemFactory.SetBonuses.
 */
using MidBoss.Entities.Attributes;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Spiked Shield")]
    public class SpikedShield : BaseShield, IBonusGenerator
    {
        public class UniqueBonus : EquipmentUniqueBonus
        {
            #region IDescriptorEntry implementation
            public override string Description { get { return "Shield spikes make this shield deal extra damage."; } }
            #endregion
            
            public UniqueBonus ()
                : base (UniqueBonusType.SpikedShield)
            {
            }
        }
        
        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_spiked_shield"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_spiked_shield"; } }
        
        public SpikedShield (long? id = null)
            : base (id)
        {
        }
        
        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateShieldBonuses (itemRandom, ItemRarity.Epic, hazard, unidentified, cursed);

            // Both damage rolls use hazard plus 3, so hazard 2 rolls as 5. The two calls draw
            // separately from the same random source.
            var boost = 3;
            var minimumDamage = ItemFactory.DmgBoost (itemRandom, hazard + boost, ItemRarity.Epic);
            var maximumDamage = ItemFactory.DmgBoost (itemRandom, hazard + boost, ItemRarity.Epic);
            
            // These bonuses skip RollUnidentCursed: they copy the unidentified flag directly and
            // are never given the cursed flag.
            bonuses.Add (ItemRarity.Common, new EquipmentAttributeBonus (AttributeType.MinMeleeDamage, new ItemAttributeModifier(ModifierType.Final, minimumDamage)) { Named = false, Unidentified = unidentified });
            bonuses.Add (ItemRarity.Common, new EquipmentAttributeBonus (AttributeType.MaxMeleeDamage, new ItemAttributeModifier(ModifierType.Final, maximumDamage)) { Named = false, Unidentified = unidentified });
            bonuses.Add (ItemRarity.Legendary, new UniqueBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
