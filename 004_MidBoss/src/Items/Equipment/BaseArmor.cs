/*
 * Supplies the shared behaviour of body armor: every subclass equips into the Armor slot and drops
 * with the equipment sound, while map and inventory art are picked by the virtual ArmorType, which
 * subclasses override to change appearance.
 */
using MidBoss.Entities;
using Galsavel.Framework;

namespace MidBoss.Items.Equipment
{
    public abstract class BaseArmor : Equippable
    {
        public override string GraphicsResource
        {
            get
            {
                // Leather and Cloth get their own art; Other and any other ArmorType fall to the
                // default plate resources, so a subclass that keeps the base ArmorType is drawn as
                // plate.
                switch (ArmorType)
                {
                    case ArmorType.Leather:
                        return "item_map_armor_leather";
                    case ArmorType.Cloth:
                        return "item_map_armor_cloth";
                    default:
                        return "item_map_armor_plate";
                }
            }
        }

        public override string InventoryGraphicsResource
        {
            get
            {
                // Same cases as the map art, so both images agree for any one ArmorType.
                switch (ArmorType)
                {
                    case ArmorType.Leather:
                        return "item_inv_armor_leather";
                    case ArmorType.Cloth:
                        return "item_inv_armor_cloth";
                    default:
                        return "item_inv_armor_plate";
                }
            }
        }

        public override EquipmentSlot EquipmentSlot
        {
            get
            {
                return EquipmentSlot.Armor;
            }
        }

        public override string DropSoundResource
        {
            get
            {
                return "sound_drop_equipment";
            }
        }

        public virtual ArmorType ArmorType
        {
            get
            {
                return ArmorType.Other;
            }
        }

        public BaseArmor(long? id = null) : base(id)
        {
        }
    }
}
