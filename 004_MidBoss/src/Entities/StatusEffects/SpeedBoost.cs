/*
 * A potion status that adds 1 to its target's Speed for 8 seconds. ApplyEffects runs the base step
 * and then attaches a SpeedBoostMod. RemoveEffects runs the base step and then detaches one.
 */
using MidBoss.Entities.Attributes;
using MidBoss.Items;

namespace MidBoss.Entities.StatusEffects
{
	public class SpeedBoost : StatusEffect
	{
		#region Constants

		private const string name = "Speed Boost";
		private const StatusStackType stacking = StatusStackType.Duration;

		public const int Duration = 8;

		#endregion
		#region Constructors

		public SpeedBoost() : base(null, name, "status_potion", stacking, System.TimeSpan.FromSeconds(Duration),
			true, true, 0, 0, true, false, null, false, true, Potion.GetColor(PotionType.Speed))
		{}

		#endregion

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			this.Target.Speed.AddModifier(new SpeedBoostMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			// Removal may find the target or its Speed gone, so both are checked; ApplyEffects has
			// no check and needs both set.
			if (this.Target != null && this.Target.Speed != null)
			{
				this.Target.Speed.RemoveModifier(new SpeedBoostMod());
			}
		}

		protected override string GetDesc() => BuffDesc;

		#region Properties

		public static string BuffName => name;

		/// <summary>
		/// Written by hand; keep it in step with the 1 in SpeedBoostMod.
		/// </summary>
		public static string BuffDesc => "+1 Speed.";

		#endregion
	}
}
