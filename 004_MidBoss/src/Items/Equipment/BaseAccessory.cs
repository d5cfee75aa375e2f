/*
 * Abstract base for accessory items. Every accessory fills the Accessory slot and plays the
 * accessory drop sound. Its map and inventory graphics are picked by the AccessoryType that a
 * subclass overrides.
 */
namespace MidBoss.Items.Equipment
{
	public abstract class BaseAccessory : Equippable
	{
		public override string GraphicsResource
		{
			get
			{
				// Any type without its own case, including the base default Other, falls through
				// to the ring graphics.
				switch (AccessoryType)
				{
					case Equipment.AccessoryType.Amulet:
						return "item_map_accessory_amulet";
					case Equipment.AccessoryType.Ring:
						return "item_map_accessory_ring";
					case Equipment.AccessoryType.Earring:
						return "item_map_accessory_earring";
					default:
						return "item_map_accessory_ring";
				}
			}
		}

		public override string InventoryGraphicsResource
		{
			get
			{
				switch (AccessoryType)
				{
					case Equipment.AccessoryType.Amulet:
						return "item_inv_accessory_amulet";
					case Equipment.AccessoryType.Ring:
						return "item_inv_accessory_ring";
					case Equipment.AccessoryType.Earring:
						return "item_inv_accessory_earring";
					default:
						return "item_inv_accessory_ring";
				}
			}
		}

		public override EquipmentSlot EquipmentSlot
		{
			get
			{
				return MidBoss.Items.EquipmentSlot.Accessory;
			}
		}

		public override string DropSoundResource
		{
			get { return "sound_drop_accessory"; }
		}

		/// <summary>
		/// Subclasses override this, and it drives both graphics switches above.
		/// </summary>
		public virtual AccessoryType AccessoryType
		{
			get { return AccessoryType.Other; }
		}

		public BaseAccessory(long? id = null)
			: base(id)
		{
		}
	}
}
