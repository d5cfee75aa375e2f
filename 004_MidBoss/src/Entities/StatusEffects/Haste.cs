/*
 * Raises the target's MovesPerTurn by the effect's Intensity for its duration, which defaults to
 * one second. The Intensity stack type lets repeated applications stack. End writes a log line for
 * the player when the base End returns true.
 */
using System;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects
{
	public class Haste : StatusEffect
	{
		private const string name = "Haste";
		private const StatusStackType stacking = StatusStackType.Intensity;
		
		public Haste(TimeSpan duration) : base(null, name, "status_haste", stacking, duration, true, true, 0)
		{}
		public Haste() : this(TimeSpan.FromSeconds(1)) {}
		
		public static string BuffName { get { return name; } }
		public static string BuffDesc { get { return "You can move one additional space, use/equip one additional item, or change one additional equipped ability."; } }
		
		
		protected override void ApplyEffects()
		{
			base.ApplyEffects();
			Target.MovesPerTurn += Intensity;
		}
		
		public override bool End(bool possessing)
		{
			bool ret = base.End(possessing);
			if(ret && Target.IsPlayer)
			{
				GameLog.Write("Haste ended.");
			}
			return ret;
		}
		
		protected override void RemoveEffects()
		{
			// Subtracts the same Intensity that ApplyEffects added. MovesPerTurn returns to its
			// prior value only if Intensity is unchanged between apply and remove.
			Target.MovesPerTurn -= Intensity;
		}
		
		public override bool OnEndTurn(IMobile source)
		{
			return true;
		}
		
		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}
}
