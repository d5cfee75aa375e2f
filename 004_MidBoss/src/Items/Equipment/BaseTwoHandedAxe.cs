/*
 * Two-handed axe that occupies the TwoHanded slot and weighs Heavy, with a slash trail and bladed
 * hit sparks. Its map and inventory graphics keys share the 2haxe stem.
 */
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Items.Equipment
{
    [GenericName]
    [Spawnable("BaseTwoHandedAxe", DisplayName = "Two-handed Axe")]
	public class BaseTwoHandedAxe : Equippable
	{
		public override string GraphicsResource
		{
			get
			{
				return "item_map_2haxe";
			}
		}

		public override string InventoryGraphicsResource
		{
			get
			{
				return "item_inv_2haxe";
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
			get { return "Two-handed axe"; }
		}

		public override ItemWeight Weight
		{
			get { return ItemWeight.Heavy; }
		}

        public BaseTwoHandedAxe(long? id = null)
			: base(id)
		{
		}

		/// <summary>
		/// This matches the one-handed axe's emitter, with the same true flag and Bladed sparks.
		/// The two axes differ only in slot, weight, graphics and stats category.
		/// </summary>
		public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			return new SlashWeaponEmitter(source, target, true)
				{ HitSparkType = HitSparkType.Bladed };
		}
	}
}
