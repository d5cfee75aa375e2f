/*
 * Cloth armor mastery: items assignable to BaseClothArmor qualify, with ManaGuard as the effect at
 * a 0.15 base chance.
 */
using System;
using MidBoss.Entities.Masteries.Effects;
using MidBoss.Items.Equipment;

namespace MidBoss.Entities.Masteries
{
	public class ClothArmorMastery : ItemMastery
	{
		public const double Chance = 0.15;

		public ClothArmorMastery() : base(new ManaGuard()) { }

		public override Type ItemType { get { return typeof(BaseClothArmor); } }

		public override double ProcChance { get { return Chance; } }
	}
}
