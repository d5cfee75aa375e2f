/*
 * A potion status that raises its target's Critical by 20 for 10 seconds. ApplyEffects runs the
 * base step and then adds a CriticalBoostMod. RemoveEffects runs the base step and then takes one
 * off.
 */
using MidBoss.Entities.Attributes;
using MidBoss.Items;

namespace MidBoss.Entities.StatusEffects
{
	public class CriticalBoost : StatusEffect
	{
		#region Constants

		private const string name = "Critical Boost";
		private const StatusStackType stacking = StatusStackType.Duration;

		public const int Duration = 10;

		#endregion

		#region Constructors

		public CriticalBoost() : base(null, name, "status_potion", stacking, System.TimeSpan.FromSeconds(Duration), true,
			true, 0, 0, true, false, null, false, true, Potion.GetColor(PotionType.Critical))
		{ }

		#endregion

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			this.Target.Critical.AddModifier(new CriticalBoostMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			// Removal may find the target or its Critical gone, so both are checked; ApplyEffects
			// has no check and needs both set.
			if (this.Target != null && this.Target.Critical != null)
			{
				this.Target.Critical.RemoveModifier(new CriticalBoostMod());
			}
		}

		protected override string GetDesc() => BuffDesc;

		#region Properties

		public static string BuffName => name;

		/// <summary>
		/// Written by hand; keep it in step with the 20 in CriticalBoostMod.
		/// </summary>
		public static string BuffDesc => "+20 Critical.";

		#endregion
	}
}
