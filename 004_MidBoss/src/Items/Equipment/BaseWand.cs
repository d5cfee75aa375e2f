/*
 * Wand that fits EitherHand and weighs Light. It attacks with a slash trail carrying blunt hit
 * sparks, made anew for each source and target.
 */
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Items.Equipment
{
	[Spawnable("BaseWand", DisplayName="Wand")]
    [GenericName]
	public class BaseWand : Equippable
	{
		public override string GraphicsResource
		{
			get
			{
				return "item_map_wand";
			}
		}

		public override string InventoryGraphicsResource
		{
			get
			{
				return "item_inv_wand";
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
			get { return "Wand"; }
		}

		public override ItemWeight Weight
		{
			get { return ItemWeight.Light; }
		}

		public BaseWand(long? id = null)
			: base(id)
		{
		}

		/// <summary>
		/// This uses the two-handed sword's false flag but with Blunt sparks. The staff also uses
		/// Blunt sparks but passes true.
		/// </summary>
		public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			return new SlashWeaponEmitter(source, target, false)
				{ HitSparkType = HitSparkType.Blunt };
		}
	}
}
