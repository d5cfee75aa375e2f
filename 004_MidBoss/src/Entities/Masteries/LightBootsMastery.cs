/*
 * Light boots mastery: items assignable to BaseLightBoots qualify, with FlashStep as the effect at
 * a 0.1 base chance.
 */
using System;
using MidBoss.Entities.Masteries.Effects;
using MidBoss.Items.Equipment;

namespace MidBoss.Entities.Masteries
{
	public class LightBootsMastery : ItemMastery
	{
		public const double Chance = 0.1;

		public LightBootsMastery() : base(new FlashStep()) { }

		public override Type ItemType { get { return typeof(BaseLightBoots); } }

		public override double ProcChance { get { return Chance; } }
	}
}
