/*
 * A potion status that raises its target's Accuracy by 25 for 12 seconds. ApplyEffects runs the
 * base step and then attaches an AccuracyBoostMod. RemoveEffects runs the base step and then
 * detaches one.
 */
using System;
using MidBoss.Entities.Attributes;
using MidBoss.Items;

namespace MidBoss.Entities.StatusEffects
{
	public class AccuracyBoost : StatusEffect
	{
		#region Constants

		private const string name = "Accuracy Boost";
		private const StatusStackType stacking = StatusStackType.Duration;

		public const int Duration = 12;

		#endregion

		#region Constructors

		public AccuracyBoost() : base(null, name, "status_potion", stacking, TimeSpan.FromSeconds(Duration), true,
			true, 0, 0, true, false, null, false, true, Potion.GetColor(PotionType.Accurate))
		{}

		#endregion

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			this.Target.Accuracy.AddModifier(new AccuracyBoostMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			// Removal may find the target or its Accuracy gone, so both are checked; ApplyEffects
			// has no check and needs both set.
			if (this.Target != null && this.Target.Accuracy != null)
			{
				this.Target.Accuracy.RemoveModifier(new AccuracyBoostMod());
			}
		}

		protected override string GetDesc() => BuffDesc;

		#region Properties

		public static string BuffName => name;

		/// <summary>
		/// Written by hand; keep it in step with the 25 in AccuracyBoostMod.
		/// </summary>
		public static string BuffDesc => "+25 Accuracy.";

		#endregion
	}
}
