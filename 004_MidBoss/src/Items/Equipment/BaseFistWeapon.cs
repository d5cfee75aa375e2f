/*
 * Fist weapon that fits EitherHand and weighs Medium. It reports itself as unarmed and attacks
 * with a stab trail throwing blunt hit sparks.
 */
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Items.Equipment
{
	[Spawnable("BaseFistWeapon", DisplayName="Fist Weapon")]
    [GenericName]
	public class BaseFistWeapon : Equippable
	{
		public override string GraphicsResource
		{
			get
			{
				return "item_map_smash_fist";
			}
		}

		public override string InventoryGraphicsResource
		{
			get
			{
				return "item_inv_smash_fist";
			}
		}

		public override EquipmentSlot EquipmentSlot
		{
			get
			{
				return MidBoss.Items.EquipmentSlot.EitherHand;
			}
		}

		public override string DropSoundResource
		{
			get { return "sound_drop_equipment"; }
		}

		/// <summary>
		/// This returns true even though the item is an equippable weapon. The shield does the
		/// same, and no other weapon here overrides it.
		/// </summary>
		public override bool IsUnarmed
		{
			get { return true; }
		}

		public override string StatsCategory
		{
			get { return "Fist weapon"; }
		}

		public override ItemWeight Weight
		{
			get { return ItemWeight.Medium; }
		}

		public BaseFistWeapon(long? id = null)
			: base(id)
		{
		}

		/// <summary>
		/// This is the dagger's stab emitter, differing only in the Blunt spark type.
		/// </summary>
		public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			return new StabWeaponEmitter(source, target)
				{ HitSparkType = HitSparkType.Blunt };
		}
	}
}
