/*
 * Defines a unique plate armor. GenerateBonuses rolls Epic-level plate armor bonuses from
 * ItemFactory, appends a unique fire-damage bonus under Legendary and passes the collection to
 * ItemFactory.SetBonuses.
 */
using MidBoss.Entities;
using MidBoss.Items.Equipment;

namespace MidBoss.Items.Unique
{
    [Spawnable("Flame Aegis")]
    public class FlameAegis : BasePlateArmor, IBonusGenerator
    {
        public class UniqueBonus : EquipmentUniqueBonus
        {
            /// <summary>
            /// Fixed at 0.5 and shown in the description through ToPercentage. Within this class it
            /// feeds nothing but that text.
            /// </summary>
            public double Multiplier { get { return 0.5; } }
            public UniqueBonus ()
                : base (UniqueBonusType.FlameAegis)
            {
            }
            
            #region IDescriptorEntry implementation
            public override string Description { get { return "Flame Aegis increases fire damage by " + Multiplier.ToPercentage () + "."; } }
            #endregion
        }

        public override ItemRarity BaseRarity { get { return ItemRarity.Unique; } }
        public override string GraphicsResource { get { return "item_map_flame_aegis"; } }
        public override string InventoryGraphicsResource { get { return "item_inv_flame_aegis"; } }
        public FlameAegis (long? id = null)
            : base (id)
        {
        }

        public void GenerateBonuses (int hazard, bool unidentified, bool cursed)
        {
            var itemRandom = this.GetRandom ();
            var bonuses = ItemFactory.CreateArmorBonuses (itemRandom, ItemRarity.Epic, hazard, unidentified, cursed, ArmorType.Plate);
            // The unidentified flag mirrors the one given to the rolled bonuses. Unlike some other
            // uniques, this item keeps every factory bonus and only adds this one.
            bonuses.Add (ItemRarity.Legendary, new UniqueBonus () { Unidentified = unidentified });
            ItemFactory.SetBonuses(bonuses,this);
        }
    }
}
