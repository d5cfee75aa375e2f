/*
 * Gives its target a permanent-style +1 Speed bonus while applied. It passes StatusEffect a zero
 * duration and the None stack type. ApplyEffects attaches an AgileMod to Target.Speed.
 * RemoveEffects detaches one only if the target and its Speed attribute still exist.
 */
using System;
using MidBoss.Entities.Attributes;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities.StatusEffects
{
	public class Agility : StatusEffect
	{
		private const string name = "Agility";
		private const StatusStackType stacking = StatusStackType.None;
		
		public Agility() : base(null, name, "status_agility", stacking, TimeSpan.FromSeconds(0), true, true, 0)
		{
		}
		
		public static string BuffName { get { return name; } }
		public static string BuffDesc { get { return "+1 Speed."; } }
		
		
		protected override void ApplyEffects()
		{
			base.ApplyEffects();
			Target.Speed.AddModifier(new AgileMod());
		}
		
		protected override void RemoveEffects()
		{
			base.RemoveEffects();
			if(Target != null && Target.Speed != null)
			{
				Target.Speed.RemoveModifier(new AgileMod());
			}
		}
		
		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}
	
	public class AgileMod : AttributeMod
	{
		/// <summary>
		/// A Base-type modifier worth 1, labelled with the buff name.
		/// </summary>
		public AgileMod() : base(ModifierType.Base, Agility.BuffName, 1)
		{}
	}
}
