/*
 * Base class for boots. They go in the Boots slot, use the equipment drop sound, and take their
 * map and inventory images from BootsType. Light picks the light images; every other type,
 * including the default Other, gets the heavy ones.
 */
namespace MidBoss.Items.Equipment
{
    public abstract class BaseBoots : Equippable
    {
        public override string GraphicsResource
        {
            get
            {
                switch (BootsType)
                {
                    case BootsType.Light:
                        return "item_map_boots_light";
                    default:
                        return "item_map_boots_heavy";
                }
            }
        }

        public override string InventoryGraphicsResource
        {
            get
            {
                switch (BootsType)
                {
                    case BootsType.Light:
                        return "item_inv_boots_light";
                    default:
                        return "item_inv_boots_heavy";
                }
            }
        }

        public override EquipmentSlot EquipmentSlot
        {
            get
            {
                return EquipmentSlot.Boots;
            }
        }

        public override string DropSoundResource
        {
            get
            {
                return "sound_drop_equipment";
            }
        }

        /// <summary>
        /// Subclasses override this to choose their look; the base value Other falls through to the
        /// heavy images.
        /// </summary>
        public virtual BootsType BootsType
        {
            get
            {
                return BootsType.Other;
            }
        }

        public BaseBoots(long? id = null) : base(id)
        {
        }
    }
}
