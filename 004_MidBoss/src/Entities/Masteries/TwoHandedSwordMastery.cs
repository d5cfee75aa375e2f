/*
 * Links BaseTwoHandedSword items to the Cleave effect and reports a fixed proc chance of 0.5
 * through ProcChance.
 */
using MidBoss.Combat;
using MidBoss.Items.Equipment;

namespace MidBoss.Entities.Masteries
{
	public class TwoHandedSwordMastery : ItemMastery
	{
		public const double Chance = 0.5;

		public override System.Type ItemType { get { return typeof(BaseTwoHandedSword); } }
		public override double ProcChance { get { return Chance; } }

		public TwoHandedSwordMastery()
			: base(new Effects.Cleave())
		{ }
	}
}
