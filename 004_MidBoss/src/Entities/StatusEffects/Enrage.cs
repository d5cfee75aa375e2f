/*
 * Provides a permanent buff whose bearer, when attacked, has a 7.5% chance to cast Gravelord on
 * itself. Its description appends Gravelord's own text.
 */
namespace MidBoss.Entities.StatusEffects
{
	using System;
	using Combat;
	using Entities.Abilities;
	using GUI;
	
	public class Enrage : StatusEffect
	{
		const string name = "Enrage";
		const StatusStackType stacking = StatusStackType.None;
		
		
		public static string BuffName
		{
			get { return name; }
		}
		
		public static string BuffDesc
		{
			get
			{
				return ProcChance.ToPercentage(2) + " chance to cast Gravelord on hit. " + Gravelord.BuffDesc;
			}
		}
		
		
		public static double ProcChance
		{
			get { return 0.075; }
		}
		
		
		public Enrage()
			: base(null, name, "status_enrage", stacking, TimeSpan.Zero, true, true)
		{
		}

		
		protected override string GetDesc()
		{
			return BuffDesc;
		}
		
		
		/// <summary>
		/// Dead or missing bearers never proc. The roll uses the bearer's Random, and NextDouble
		/// below 0.075 happens about three times in forty hits.
		/// </summary>
		public override void OnAttacked(IMobile attacker, DamageType damageType, bool critical, bool isProc)
		{
			if (this.Target == null || this.Target.IsDead)
				return;
			
			if (this.Target.Random.NextDouble() < ProcChance)
			{
				var gravelord = new Entities.Abilities.Gravelord(this.Target);
				// A new Gravelord is created for each proc, and the bearer is passed as both
				// arguments of Target.
				gravelord.Target(this.Target, this.Target);
			}
		}
	}
}
