/*
 * Links BaseDagger items to the DoubleStrike effect and reports a fixed proc chance of 0.1 through
 * ProcChance.
 */
using MidBoss.Combat;
using MidBoss.Items.Equipment;

namespace MidBoss.Entities.Masteries
{
	public class DaggerMastery : ItemMastery
	{
		public const double Chance = 0.1;

		public override System.Type ItemType { get { return typeof(BaseDagger); } }
		public override double ProcChance { get { return Chance; } }

		public DaggerMastery()
			: base(new Effects.DoubleStrike())
		{ }
	}
}
