/*
 * Links BaseSword items to the CounterAttack effect and reports a fixed proc chance of 0.1 through
 * ProcChance.
 */
using MidBoss.Combat;
using MidBoss.Items.Equipment;

namespace MidBoss.Entities.Masteries
{
	public class SwordMastery : ItemMastery
	{
		public const double Chance = 0.1;

		public override System.Type ItemType { get { return typeof(BaseSword); } }
		public override double ProcChance { get { return Chance; } }

		public SwordMastery()
			: base(new Effects.CounterAttack())
		{ }
	}
}
