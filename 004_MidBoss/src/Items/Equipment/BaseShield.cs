/*
 * Shield that fits only the OffHand slot, weighs Heavy and plays the shared equipment drop sound.
 * It defines no weapon trail emitter of its own.
 */
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Items.Equipment
{
    [Spawnable("BaseShield", DisplayName = "Shield")]
    [GenericName]
	public class BaseShield : Equippable
	{
		public override string GraphicsResource
		{
			get
			{
				return "item_map_shield";
			}
		}

		public override string InventoryGraphicsResource
		{
			get
			{
				return "item_inv_shield";
			}
		}

		public override EquipmentSlot EquipmentSlot
		{
			get
			{
				return MidBoss.Items.EquipmentSlot.OffHand;
			}
		}

		public override string DropSoundResource
		{
			get { return "sound_drop_equipment"; }
		}

		/// <summary>
		/// This is set to true as on the fist weapon, and no other item here overrides it.
		/// </summary>
		public override bool IsUnarmed
		{
			get { return true; }
		}

		public override string StatsCategory
		{
			get { return "Shield"; }
		}

		public override ItemWeight Weight
		{
			get { return ItemWeight.Heavy; }
		}

		public BaseShield(long? id = null)
			: base(id)
		{
		}
	}
}
