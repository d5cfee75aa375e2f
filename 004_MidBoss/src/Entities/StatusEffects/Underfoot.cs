/*
 * Adds a +10 Stealth bonus to its target through an UnderfootMod on Target.Stealth, using a zero
 * duration and the None stack type. Removal is skipped when the target or its Stealth attribute is
 * already gone.
 */
using System;
using MidBoss.Entities.Attributes;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities.StatusEffects
{
	public class Underfoot : StatusEffect
	{
		private const string name = "Underfoot";
		private const StatusStackType stacking = StatusStackType.None;
		
		public Underfoot() : base(null, name, "status_underfoot", stacking, TimeSpan.FromSeconds(0), true, true, 0)
		{
		}
		
		public static string BuffName { get { return name; } }
		public static string BuffDesc { get { return "+10 Stealth."; } }
		
		protected override void ApplyEffects()
		{
			base.ApplyEffects();
			Target.Stealth.AddModifier(new UnderfootMod());
		}
		
		protected override void RemoveEffects()
		{
			base.RemoveEffects();
			if(Target != null && Target.Stealth != null)
			{
				Target.Stealth.RemoveModifier(new UnderfootMod());
			}
		}
		
		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}
	
	public class UnderfootMod : AttributeMod
	{
		/// <summary>
		/// A Base-type modifier worth 10, labelled with the buff name.
		/// </summary>
		public UnderfootMod() : base(ModifierType.Base, Underfoot.BuffName, 10)
		{}
	}
}
