/*
 * Staff that takes both hands through the TwoHanded slot and weighs Heavy. It attacks with a slash
 * trail giving blunt hit sparks.
 */
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Items.Equipment
{
    [GenericName]
    [Spawnable("BaseStaff", DisplayName = "Staff")]
	public class BaseStaff : Equippable
	{
		public override string GraphicsResource
		{
			get
			{
				return "item_map_staff";
			}
		}

		public override string InventoryGraphicsResource
		{
			get
			{
				return "item_inv_staff";
			}
		}

		public override EquipmentSlot EquipmentSlot
		{
			get
			{
				return MidBoss.Items.EquipmentSlot.TwoHanded;
			}
		}

		public override string DropSoundResource
		{
			get { return "sound_drop_equipment"; }
		}

		public override string StatsCategory
		{
			get { return "Staff"; }
		}

		public override ItemWeight Weight
		{
			get { return ItemWeight.Heavy; }
		}

		public BaseStaff(long? id = null)
			: base(id)
		{
		}

		/// <summary>
		/// A new emitter is built for each source and target pair. It passes true like the axes;
		/// the wand also uses blunt sparks but passes false, so only this flag differs.
		/// </summary>
		public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			return new SlashWeaponEmitter(source, target, true)
				{ HitSparkType = HitSparkType.Blunt };
		}
	}
}
