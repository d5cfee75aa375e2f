/*
 * A Final modifier whose size grows with stacks, with the first stack giving nothing.
 */
using System;
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class SoulFatigueMod : AttributeMod
	{
		#region Constructors

		public SoulFatigueMod() :
			base(ModifierType.Final, SoulFatigue.BuffName, -0.05, true, 20)
		{}

		#endregion

		/// <summary>
		/// One stack gives 0. Three stacks give 2 × BaseMultiplier, so with -0.05 that is -0.1.
		/// Math.Max keeps zero stacks at 0.
		/// </summary>
		protected override double CalculateModifier() => Math.Max(0, this.CurStacks - 1) * this.BaseMultiplier;
	}
}
