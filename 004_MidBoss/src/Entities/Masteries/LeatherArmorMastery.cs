/*
 * Leather armor mastery: items assignable to BaseLeatherArmor qualify, with Guts as the effect at
 * a 0.15 base chance.
 */
using System;
using MidBoss.Entities.Masteries.Effects;
using MidBoss.Items.Equipment;

namespace MidBoss.Entities.Masteries
{
	public class LeatherArmorMastery : ItemMastery
	{
		public const double Chance = 0.15;

		public LeatherArmorMastery() : base(new Guts()) { }

		public override Type ItemType { get { return typeof(BaseLeatherArmor); } }

		public override double ProcChance { get { return Chance; } }
	}
}
