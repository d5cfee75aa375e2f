/*
 * Defines the generic spawnable sword: a medium-weight main-hand item with fixed map and inventory
 * art, the shared equipment drop sound, and a slash trail for its attacks.
 */
using MidBoss.Entities;
using MidBoss.Graphics;
using Galsavel.Framework;

namespace MidBoss.Items.Equipment
{
    [Spawnable("BaseSword", DisplayName = "Sword")]
    [GenericName]
    public class BaseSword : Equippable
    {
        public override string GraphicsResource
        {
            get
            {
                return "item_map_sword";
            }
        }

        public override string InventoryGraphicsResource
        {
            get
            {
                return "item_inv_sword";
            }
        }

        public override EquipmentSlot EquipmentSlot
        {
            get
            {
                return EquipmentSlot.MainHand;
            }
        }

        public override string DropSoundResource
        {
            get
            {
                return "sound_drop_equipment";
            }
        }

        public override string StatsCategory
        {
            get
            {
                return "Sword";
            }
        }

        public override ItemWeight Weight
        {
            get
            {
                return ItemWeight.Medium;
            }
        }

        public BaseSword(long? id = null) : base(id)
        {
        }

        /// <summary>
        /// Builds a new slash emitter on each call, running from the source entity to the target;
        /// the object initializer sets HitSparkType to Bladed after the constructor runs, so its
        /// hits use bladed sparks.
        /// </summary>
        public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
        {
            return new SlashWeaponEmitter(source, target, false) { HitSparkType = HitSparkType.Bladed };
        }
    }
}
