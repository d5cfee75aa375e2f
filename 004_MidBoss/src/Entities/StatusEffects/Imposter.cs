/*
 * Grants its target +25 Stealth through an ImposterMod while applied, using a zero duration and
 * the None stack type. RemoveEffects detaches the modifier only when the target and its Stealth
 * attribute are still present.
 */
using System;
using MidBoss.Entities.Attributes;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities.StatusEffects
{
	public class Imposter : StatusEffect
	{
		private const string name = "Imposter";
		private const StatusStackType stacking = StatusStackType.None;
		
		public Imposter() : base(null, name, "status_imposter", stacking, TimeSpan.FromSeconds(0), true, true, 0)
		{
		}
		
		public static string BuffName { get { return name; } }
		public static string BuffDesc { get { return "+25 Stealth when not in imp form."; } }
		
		protected override void ApplyEffects()
		{
			base.ApplyEffects();
			Target.Stealth.AddModifier(new ImposterMod());
		}
		
		protected override void RemoveEffects()
		{
			base.RemoveEffects();
			if(Target != null && Target.Stealth != null)
			{
				Target.Stealth.RemoveModifier(new ImposterMod());
			}
		}
		
		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}
	
	public class ImposterMod : AttributeMod
	{
		/// <summary>
		/// A Base-type modifier worth 25, labelled with the buff name.
		/// </summary>
		public ImposterMod() : base(ModifierType.Base, Imposter.BuffName, 25)
		{}
	}
}
