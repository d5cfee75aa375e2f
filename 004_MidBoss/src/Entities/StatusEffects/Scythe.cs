/*
 * Provides a permanent buff that adds one tile of range to attack abilities that cost stamina. No
 * range multiplier is added.
 */
namespace MidBoss.Entities.StatusEffects
{
	using System;
	using Entities.Abilities;
	
	public class Scythe : StatusEffect
	{
		const string name = "Scythe";
		const StatusStackType stacking = StatusStackType.None;
		
		
		public static string BuffName
		{
			get { return name; }
		}
		
		public static string BuffDesc
		{
			get
			{
				return "Attack abilities that cost stamina have their range increased by 1 tile.";
			}
		}
		
		
		public Scythe()
			: base(null, name, "status_scythe", stacking, TimeSpan.Zero, true)
		{
		}
		
		
		/// <summary>
		/// The multiplier output is always 0. The bonus is 1 only when the ability is an attack,
		/// its StaCost is positive and its BaseRange is above zero, so a zero-range attack is never
		/// extended.
		/// </summary>
		public override void GetRangeBonus(Ability ability, out double multiplier, out int bonus)
		{
			multiplier = 0.0;
			
			if (ability.IsAttack && ability.StaCost > 0 && ability.BaseRange > 0)
				bonus = 1;
			else
				bonus = 0;
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}
}
