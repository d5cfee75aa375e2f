/*
 * Holds a stackable damage reduction of 2% per Intensity, lasting 5 seconds. Because
 * RefreshDurationOnStack is true, each new stack also resets the timer.
 */
using System;
using Galsavel.Framework.Xna;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;

namespace MidBoss.Entities.StatusEffects
{
	public class Torment : StatusEffect
	{
		const string name = "Torment";
		const StatusStackType stacking = StatusStackType.Intensity;

		#region Constructors

		public Torment() : base(null, name, "status_torment", stacking, TimeSpan.FromSeconds(5), true, true, 10)
		{
		}

		#endregion

		#region Properties
		#region Static

		public static string BuffName
		{
			get { return name; }
		}

		#endregion

		public override bool RefreshDurationOnStack
		{
			get { return true; }
		}

		#endregion

		protected override string GetDesc()
		{
			// The text follows the current intensity, so 3 stacks read "Reduces damage by 6%."
			return "Reduces damage by " + (Intensity * 2 + "%.");
		}

		public override double GetDamageReduction(IMobile attacker, DamageType damageType, bool critical, bool isProc)
		{
			// Dividing by 100.0 forces floating division; with an integer 100, any intensity under
			// 50 would give 0. An intensity of 3 gives 0.06.
			return Intensity * 2 / 100.0;
		}
	}
}
