/*
 * A potion status that raises its target's Stealth by 30 for 15 seconds. ApplyEffects runs the
 * base step and then attaches a StealthBoostMod. RemoveEffects runs the base step and then
 * detaches one.
 */
using MidBoss.Entities.Attributes;
using MidBoss.Items;

namespace MidBoss.Entities.StatusEffects
{
	public class StealthBoost : StatusEffect
	{
		#region Constants

		private const string name = "Stealth Boost";
		private const StatusStackType stacking = StatusStackType.Duration;

		public const int Duration = 15;

		#endregion

		#region Constructors

		public StealthBoost() : base(null, name, "status_potion", stacking, System.TimeSpan.FromSeconds(Duration), true,
			true, 0, 0, true, false, null, false, true, Potion.GetColor(PotionType.Stealth))
		{}

		#endregion

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			this.Target.Stealth.AddModifier(new StealthBoostMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			// Removal may find the target or its Stealth gone, so both are checked; ApplyEffects
			// has no check and needs both set.
			if (this.Target != null && this.Target.Stealth != null)
			{
				this.Target.Stealth.RemoveModifier(new StealthBoostMod());
			}
		}

		protected override string GetDesc() => BuffDesc;

		#region Properties

		public static string BuffName => name;

		/// <summary>
		/// Written by hand; keep it in step with the 30 in StealthBoostMod.
		/// </summary>
		public static string BuffDesc => "+30 Stealth.";

		#endregion
	}
}
