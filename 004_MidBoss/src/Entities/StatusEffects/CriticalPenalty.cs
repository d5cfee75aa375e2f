/*
 * A potion status that lowers its target's Critical by 20 for 10 seconds. It differs from
 * CriticalBoost in the false sixth constructor argument, its color and the sign of its mod. Apply
 * and remove each run the base step before touching the attribute.
 */
using MidBoss.Entities.Attributes;
using MidBoss.Items;

namespace MidBoss.Entities.StatusEffects
{
	public class CriticalPenalty : StatusEffect
	{
		#region Constants

		private const string name = "Critical Penalty";
		private const StatusStackType stacking = StatusStackType.Duration;

		public const int Duration = 10;

		#endregion

		#region Constructors

		public CriticalPenalty() : base(null, name, "status_potion", stacking, System.TimeSpan.FromSeconds(Duration), false,
			true, 0, 0, true, false, null, false, true, Potion.GetColor(PotionType.Clumsy))
		{}

		#endregion

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			this.Target.Critical.AddModifier(new CriticalPenaltyMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			// The target or its Critical may be gone at removal, so both are checked; ApplyEffects
			// needs both set.
			if (this.Target != null && this.Target.Critical != null)
			{
				this.Target.Critical.RemoveModifier(new CriticalPenaltyMod());
			}
		}

		protected override string GetDesc() => BuffDesc;

		#region Properties

		public static string BuffName => name;

		/// <summary>
		/// Kept by hand to match the -20 in CriticalPenaltyMod.
		/// </summary>
		public static string BuffDesc => "-20 Critical.";

		#endregion
	}
}
