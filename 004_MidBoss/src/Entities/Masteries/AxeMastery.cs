/*
 * Links BaseAxe items to the PierceDefense effect and reports a fixed proc chance of 0.15 through
 * ProcChance.
 */
using MidBoss.Combat;
using MidBoss.Items.Equipment;

namespace MidBoss.Entities.Masteries
{
	public class AxeMastery : ItemMastery
	{
		public const double Chance = 0.15;

		public override System.Type ItemType { get { return typeof(BaseAxe); } }
		public override double ProcChance { get { return Chance; } }

		public AxeMastery()
			: base(new Effects.PierceDefense())
		{ }
	}
}
