/*
 * Defines a unique amulet that carries an ability-granting unique bonus on top of an Epic-level
 * amulet accessory roll. The nested bonus adds the ability to the equippable when it is attached
 * and removes it when it is detached, so the ability is present only while the bonus is.
 * GenerateBonuses appends that bonus under Legendary and then passes everything to
 * ItemFactory.SetBonuses.
 */
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Eye of the Allfather")]
    public class EyeOfTheAllfather : BaseAmulet, IBonusGenerator
    {
        public class UniqueBonus : EquipmentUniqueBonus
        {
            public UniqueBonus ()
                : base (UniqueBonusType.Mimisbrunnr)
            {
            }
            
            #region IDescriptorEntry implementation
            public override string Description { get { return "Eye of the Allfather gives you access to Mimisbrunnr."; } }
            #endregion

            /// <summary>
            /// Runs the base hook first and then registers the ability under the short type name of
            /// Mimisbrunnr. Renaming that class changes the key, and the removal below uses the
            /// same expression, so the two stay in step.
            /// </summary>
            public override void OnAddToItem (IEquippable equip)
            {
                base.OnAddToItem (equip);
                equip.AddAbility (typeof (Entities.Abilities.Mimisbrunnr).Name);
            }
            
            /// <summary>
            /// Mirrors OnAddToItem: the base hook runs first, then the ability is removed under the
            /// same key.
            /// </summary>
            public override void OnRemoveFromItem (IEquippable equip)
            {
                base.OnRemoveFromItem (equip);
                equip.RemoveAbility (typeof (Entities.Abilities.Mimisbrunnr).Name);
            }
        }
        
        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_eye_of_the_allfather"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_eye_of_the_allfather"; } }
        
        public EyeOfTheAllfather (long? id = null)
            : base (id)
        {
        }
        
        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateAccessoryBonuses (itemRandom, ItemRarity.Epic, hazard, unidentified, cursed, AccessoryType.Amulet);
            bonuses.Add (ItemRarity.Legendary, new UniqueBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
