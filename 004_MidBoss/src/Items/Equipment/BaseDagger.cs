/*
 * Dagger that fits EitherHand and weighs Light. Unlike the slashing blades, it attacks with a stab
 * trail carrying bladed hit sparks.
 */
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Items.Equipment
{
    [Spawnable("BaseDagger", DisplayName = "Dagger")]
    [GenericName]
	public class BaseDagger : Equippable
	{
		public override string GraphicsResource
		{
			get
			{
				return "item_map_dagger";
			}
		}

		public override string InventoryGraphicsResource
		{
			get
			{
				return "item_inv_dagger";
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

		public override string StatsCategory
		{
			get { return "Dagger"; }
		}

		public override ItemWeight Weight
		{
			get { return ItemWeight.Light; }
		}

		public BaseDagger(long? id = null)
			: base(id)
		{
		}

		/// <summary>
		/// A new StabWeaponEmitter is made per call and takes no flag, unlike SlashWeaponEmitter.
		/// The fist weapon uses this same emitter with blunt sparks instead.
		/// </summary>
		public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			return new StabWeaponEmitter(source, target)
				{ HitSparkType = HitSparkType.Bladed };
		}
	}
}
