/*
 * A potion status that takes 1 from its target's Speed for 8 seconds. It differs from SpeedBoost
 * in the false sixth constructor argument, its color and the sign of its mod. Apply and remove
 * each run the base step before touching Speed.
 */
using MidBoss.Entities.Attributes;
using MidBoss.Items;

namespace MidBoss.Entities.StatusEffects
{
	public class SpeedPenalty : StatusEffect
	{
		#region Constants

		private const string name = "Speed Penalty";
		private const StatusStackType stacking = StatusStackType.Duration;

		public const int Duration = 8;

		#endregion

		#region Constructors

		public SpeedPenalty() : base(null, name, "status_potion", stacking, System.TimeSpan.FromSeconds(Duration),
			false, true, 0, 0, true, false, null, false, true, Potion.GetColor(PotionType.Slow))
		{}

		#endregion

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			this.Target.Speed.AddModifier(new SpeedPenaltyMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			// The target or its Speed may be gone at removal, so both are checked; ApplyEffects
			// needs both set.
			if (this.Target != null && this.Target.Speed != null)
			{
				this.Target.Speed.RemoveModifier(new SpeedPenaltyMod());
			}
		}

		protected override string GetDesc() => BuffDesc;

		#region Properties

		public static string BuffName => name;

		/// <summary>
		/// Kept by hand to match the -1 in SpeedPenaltyMod.
		/// </summary>
		public static string BuffDesc => "-1 Speed.";

		#endregion
	}
}
