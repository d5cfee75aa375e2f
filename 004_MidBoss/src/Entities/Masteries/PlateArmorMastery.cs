/*
 * Plate armor mastery: items assignable to BasePlateArmor qualify, with Thorns as the effect at a
 * 0.15 base chance.
 */
using System;
using MidBoss.Entities.Masteries.Effects;
using MidBoss.Items.Equipment;

namespace MidBoss.Entities.Masteries
{
	public class PlateArmorMastery : ItemMastery
	{
		public const double Chance = 0.15;

		public PlateArmorMastery() : base(new Thorns()) { }

		public override Type ItemType { get { return typeof(BasePlateArmor); } }

		public override double ProcChance { get { return Chance; } }
	}
}
