/*
 * Two-handed sword that occupies the TwoHanded slot and weighs Heavy. It attacks with a slash
 * trail and bladed hit sparks, built fresh on each call.
 */
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Items.Equipment
{
    [Spawnable("BaseTwoHandedSword", DisplayName="Two-handed Sword")]
    [GenericName]
	public class BaseTwoHandedSword : Equippable
	{
		public override string GraphicsResource
		{
			get
			{
				return "item_map_2hsword";
			}
		}

		public override string InventoryGraphicsResource
		{
			get
			{
				return "item_inv_2hsword";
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
			get { return "Two-handed sword"; }
		}

		public override ItemWeight Weight
		{
			get { return ItemWeight.Heavy; }
		}

        public BaseTwoHandedSword(long? id = null)
			: base(id)
		{
		}

		/// <summary>
		/// This passes false to SlashWeaponEmitter, unlike the two-handed axe, which otherwise
		/// shares this slot, weight and spark type. The wand also passes false.
		/// </summary>
		public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			return new SlashWeaponEmitter(source, target, false)
				{ HitSparkType = HitSparkType.Bladed };
		}
	}
}
