/*
 * Provides a permanent buff whose bearer, when attacked, has a 7.5% chance to cast Ethereal on
 * itself. The logic is the same as Enrage, with Ethereal in place of Gravelord.
 */
namespace MidBoss.Entities.StatusEffects
{
	using System;
	using Combat;
	using Entities.Abilities;
	using GUI;
	
	public class ManaShield : StatusEffect
	{
		const string name = "Mana Shield";
		const StatusStackType stacking = StatusStackType.None;
		
		
		public static string BuffName
		{
			get { return name; }
		}
		
		public static string BuffDesc
		{
			get
			{
				return ProcChance.ToPercentage(2) + " chance to cast Ethereal on hit. " + Ethereal.BuffDesc;
			}
		}
		
		
		public static double ProcChance
		{
			get { return 0.075; }
		}
		
		
		public ManaShield()
			: base(null, name, "status_manashield", stacking, TimeSpan.Zero, true, true)
		{
		}

		
		protected override string GetDesc()
		{
			return BuffDesc;
		}
		
		
		/// <summary>
		/// Dead or missing bearers skip the roll. Otherwise a roll on the bearer's Random below
		/// 0.075 creates a new Ethereal and targets the bearer as both caster and target.
		/// </summary>
		public override void OnAttacked(IMobile attacker, DamageType damageType, bool critical, bool isProc)
		{
			if (this.Target == null || this.Target.IsDead)
				return;
			
			if (this.Target.Random.NextDouble() < ProcChance)
			{
				var ethereal = new Entities.Abilities.Ethereal(this.Target);
				ethereal.Target(this.Target, this.Target);
			}
		}
	}
}
