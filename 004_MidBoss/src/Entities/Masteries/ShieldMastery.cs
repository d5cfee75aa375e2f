/*
 * Links BaseShield items to the Block effect and reports a fixed proc chance of 0.15 through
 * ProcChance.
 */
using MidBoss.Combat;
using MidBoss.Items.Equipment;

namespace MidBoss.Entities.Masteries
{
	public class ShieldMastery : ItemMastery
	{
		public const double Chance = 0.15;

		public override System.Type ItemType { get { return typeof(BaseShield); } }
		public override double ProcChance { get { return Chance; } }

		public ShieldMastery()
			: base(new Effects.Block())
		{ }
	}
}
