/*
 * Keeps a Devyn curse that puts a Final-type Mana modifier of -0.5 on the target while it is
 * active, which the description calls 50% less mana. ApplyEffects adds a CalcificationMod and
 * RemoveEffects removes a matching one. A god-curse emitter follows the same Start and End pattern
 * as the other god effects.
 */
using System;
using Microsoft.Xna.Framework;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Environments;
using MidBoss.Environments.Gods;
using MidBoss.Graphics;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects
{
	public class Calcification : StatusEffect
	{
		const string name = "Calcification";
		const StatusStackType stacking = StatusStackType.Replace;

		public const int Duration = 0;

		GodCurseEmitter emitter;

		#region Constructors

		public Calcification() : base(null, name, "status_devyn", stacking, TimeSpan.FromSeconds(0), false, true)
		{
		}

		#endregion

		#region Properties
		#region Static

		public static string BuffName
		{
			get { return name; }
		}

		public static string BuffDesc
		{
			get
			{
				return "Devyn's curse reduces your mana by 50%.";
			}
		}

		#endregion
		#endregion

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

			if (Target != null)
			{
				if (emitter != null)
				{
					emitter.Done = true;
				}

				emitter = new GodCurseEmitter(Target, God.FromName("Devyn"));
				emitter.Start();
			}
		}

		public override void Start()
		{
			base.Start();
			ReloadGraphics();
		}

		public override bool End(bool possessing)
		{
			var res = base.End(possessing);

			if (res && emitter != null)
			{
				Engine.ParticleSystem.Remove(emitter);
			}

			return res;
		}
		
		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			// Expects Target and its Mana to be set, because unlike RemoveEffects it does no null
			// check.
			Target.Mana.AddModifier(new CalcificationMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			if (Target != null &&
				Target.Mana != null)
			{
				// A new instance is passed, not the one that was added, so removal depends on how
				// Mana matches modifiers with the same type, name and value.
				Target.Mana.RemoveModifier(new CalcificationMod());
			}
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}

	public class CalcificationMod : AttributeMod
	{
		/// <summary>
		/// Every instance carries the same arguments, which is what lets RemoveEffects pass a fresh
		/// one.
		/// </summary>
		public CalcificationMod() : base(ModifierType.Final, Calcification.BuffName, -0.5, false, 1)
		{
		}
	}
}
