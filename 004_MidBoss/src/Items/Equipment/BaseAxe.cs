/*
 * One-handed axe that fits only the MainHand slot and weighs Medium. When it attacks, it shows a
 * slash trail with bladed hit sparks.
 */
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Items.Equipment
{
    [GenericName]
    [Spawnable("BaseAxe", DisplayName = "Axe")]
	public class BaseAxe : Equippable
	{
		public override string GraphicsResource
		{
			get
			{
				return "item_map_axe";
			}
		}

		public override string InventoryGraphicsResource
		{
			get
			{
				return "item_inv_axe";
			}
		}

		public override EquipmentSlot EquipmentSlot
		{
			get
			{
				return MidBoss.Items.EquipmentSlot.MainHand;
			}
		}

		public override string DropSoundResource
		{
			get { return "sound_drop_equipment"; }
		}

		public override string StatsCategory
		{
			get { return "Axe"; }
		}

		public override ItemWeight Weight
		{
			get { return ItemWeight.Medium; }
		}

		public BaseAxe(long? id = null)
			: base(id)
		{
		}

		/// <summary>
		/// Each call builds a new emitter for this source and target pair. The two-handed axe and
		/// staff pass the same true flag, while the two-handed sword and wand pass false.
		/// </summary>
		public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			return new SlashWeaponEmitter(source, target, true)
				{ HitSparkType = HitSparkType.Bladed };
		}
	}
}
