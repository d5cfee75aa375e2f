/*
 * Provides a permanent buff that adds critical chance against targets at or below 30% health.
 */
namespace MidBoss.Entities.StatusEffects
{
	using System;
	using Combat;
	using Entities.Attributes;
	
	public class Grim : StatusEffect
	{
		const string name = "Grim";
		const StatusStackType stacking = StatusStackType.None;
		
		
		public static string BuffName
		{
			get { return name; }
		}
		
		public static string BuffDesc
		{
			get
			{
				return "Critical chance multiplied by x1.5 when attacking targets with less than 30% health.";
			}
		}
		
		
		public Grim()
			: base(null, name, "status_grim", stacking, TimeSpan.Zero, true)
		{
		}
		
		
		/// <summary>
		/// Returns half of baseCrit as the bonus when the target is low on health, and zero
		/// otherwise. For example, a base of 0.2 yields 0.1.
		/// </summary>
		public override double GetCritBonus(IAttackable target, double baseCrit)
		{
			if (IsGrim(target.Health))
				return baseCrit * 0.5;
			
			return 0.0;
		}
		
		public static bool IsGrim(Health health)
		{
			// The numerator is cast to double, so the division is fractional. For example, 30 out
			// of 100 gives 0.3, which still qualifies because the test is <=.
			var healthPercent = (double)(int)((BaseAttribute)health) / health.Max;
			
			return healthPercent <= 0.3;
		}
		
		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}
}
