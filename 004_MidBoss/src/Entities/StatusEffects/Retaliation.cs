/*
 * Passive buff that raises the multiplier for magical and physical attacks by how far the bearer
 * is below full health. All other damage types fall back to the base multiplier.
 */
using MidBoss.Combat;
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class Retaliation : StatusEffect
	{
		#region Constants

		private const string name = "Retaliation";
		private const StatusStackType stacking = StatusStackType.None;

		#endregion

		#region Constructors

		public Retaliation() :
			base(null, name, "status_retaliation", stacking, System.TimeSpan.Zero, true)
		{ }

		#endregion

		protected override string GetDesc() => BuffDesc;

        public override double GetDamageMultiplier(IAttackable victim, DamageType damageType, bool critical, bool isProc, bool isRanged)
        {
	        if (damageType == DamageType.Magical ||damageType == DamageType.Physical)
	        {
		        if (this.Target != null && this.Target.Health != null)
		        {
			        // Health is cast to its integer current value before dividing by Max. Example:
			        // 50 of 100 health gives (1 − 0.5) × 0.2 = 0.1, and full health gives 0.
			        return (1 - (double) (int) (BaseAttribute) this.Target.Health / this.Target.Health.Max) * 0.2;
		        }
            }

            return base.GetDamageMultiplier(victim, damageType, critical, isProc, isRanged);
        }

		#region Properties

		public static string BuffName => name;

		public static string BuffDesc => "For every 1% Health you are away from the maximum your attacks deal 0.2% additional damage.";

		#endregion
	}
}
