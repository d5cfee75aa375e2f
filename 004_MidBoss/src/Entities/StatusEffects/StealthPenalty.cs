/*
 * A potion status that lowers its target's Stealth by 30 for 15 seconds. It differs from
 * StealthBoost in the false sixth constructor argument, its color and the sign of its mod. Apply
 * and remove each run the base step before touching Stealth.
 */
using MidBoss.Entities.Attributes;
using MidBoss.Items;

namespace MidBoss.Entities.StatusEffects
{
	public class StealthPenalty : StatusEffect
	{
		#region Constants

		private const string name = "Stealth Penalty";
		private const StatusStackType stacking = StatusStackType.Duration;

		public const int Duration = 15;

		#endregion
		#region Constructors

		public StealthPenalty() : base(null, name, "status_potion", stacking, System.TimeSpan.FromSeconds(Duration),
			false, true, 0, 0, true, false, null, false, true, Potion.GetColor(PotionType.Marking))
		{ }

		#endregion

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			this.Target.Stealth.AddModifier(new StealthPenaltyMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			// The target or its Stealth may be gone at removal, so both are checked; ApplyEffects
			// needs both set.
			if (this.Target != null && this.Target.Stealth != null)
			{
				this.Target.Stealth.RemoveModifier(new StealthPenaltyMod());
			}
		}

		protected override string GetDesc() => BuffDesc;

		#region Properties

		public static string BuffName => name;

		/// <summary>
		/// Kept by hand to match the -30 in StealthPenaltyMod.
		/// </summary>
		public static string BuffDesc => "-30 Stealth.";

		#endregion
	}
}
