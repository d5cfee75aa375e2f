/*
 * Links BaseTwoHandedAxe items to a Stun effect that only fires on physical hits, and reports a
 * fixed proc chance of 0.2.
 */
using MidBoss.Combat;
using MidBoss.Items.Equipment;
using MidBoss.Entities.Masteries.Effects;
using System;

namespace MidBoss.Entities.Masteries
{
	public class TwoHandedAxeMastery : ItemMastery
	{
		public const double Chance = 0.2;

		public override Type ItemType { get { return typeof(BaseTwoHandedAxe); } }
		public override double ProcChance { get { return Chance; } }

		public TwoHandedAxeMastery()
			: base(new Stun(DamageType.Physical))
		{ }
	}
}
