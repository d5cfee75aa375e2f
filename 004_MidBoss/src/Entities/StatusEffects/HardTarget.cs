/*
 * Grants its target +5 Evasion while applied, using a zero duration and the None stack type.
 * ApplyEffects attaches a HardTargetMod to Target.Evasion. RemoveEffects detaches one only when
 * both the target and its Evasion attribute are still present.
 */
using System;
using MidBoss.Entities.Attributes;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities.StatusEffects
{
	public class HardTarget : StatusEffect
	{
		private const string name = "Hard Target";
		private const StatusStackType stacking = StatusStackType.None;
		
		public HardTarget() : base(null, name, "status_hardtarget", stacking, TimeSpan.FromSeconds(0), true, true, 0)
		{
		}
		
		
		public static string BuffName { get { return name; } }
		public static string BuffDesc { get { return "+5 Evasion."; } }
		
		
		
		protected override void ApplyEffects()
		{
			base.ApplyEffects();
			Target.Evasion.AddModifier(new HardTargetMod());
		}
		
		protected override void RemoveEffects()
		{
			base.RemoveEffects();
			if(Target != null && Target.Evasion != null)
			{
				Target.Evasion.RemoveModifier(new HardTargetMod());
			}
		}
		
		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}
	
	public class HardTargetMod : AttributeMod
	{
		/// <summary>
		/// Uses the Final modifier type, unlike the Base type used by the other stat buffs here.
		/// </summary>
		public HardTargetMod() : base(ModifierType.Final, HardTarget.BuffName, 5)
		{}
	}
}
