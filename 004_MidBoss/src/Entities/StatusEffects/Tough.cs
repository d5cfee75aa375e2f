/*
 * Passive buff that adds a ToughMod to the target's Toughness attribute when applied and takes it
 * off when removed.
 */
using MidBoss.Combat;
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class Tough : StatusEffect
	{
		#region Constants

		private const string name = "Tough";
		private const StatusStackType stacking = StatusStackType.None;

		#endregion

		#region Constructors

		public Tough() : 
			base(null, name, "status_tough", stacking, System.TimeSpan.Zero, true) 
		{}

		#endregion

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			// Unlike RemoveEffects, this step has no null check, so Target and Toughness must be
			// set before the buff is applied.
			this.Target.Toughness.AddModifier(new ToughMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			if (this.Target != null && this.Target.Toughness != null)
			{
				// Removal passes a new ToughMod rather than the instance that was added.
				this.Target.Toughness.RemoveModifier(new ToughMod());
			}
		}

		protected override string GetDesc() => BuffDesc;

		#region Properties

		public static string BuffName => name;

		public static string BuffDesc => "Toughness increased by 10%.";

		#endregion
	}
}
