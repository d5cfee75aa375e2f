/*
 * Curse from the god looked up as "Ravinder". It shows a curse emitter on its target and adds a
 * ForsakenMod to every core attribute, whether or not the target is the player. The emitter is
 * created by ReloadGraphics when Start runs. End drops the emitter only if the base reports the
 * effect ended.
 */
using System;
using System.Collections.Generic;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Environments.Gods;

namespace MidBoss.Entities.StatusEffects
{
	public class Forsaken : StatusEffect
	{
		private const string name = "Forsaken";
		private const StatusStackType stacking = StatusStackType.Replace;

		public const int Duration = 0;

		private GodCurseEmitter emitter;

		public Forsaken() : 
			base(null, name, "status_ravinder", stacking, TimeSpan.FromSeconds(Duration), false, true)
		{
		}

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

			if (Target != null)
			{
				// Setting Done on the old emitter before building a new one means repeated reloads
				// keep a single active emitter.
				if (emitter != null)
					emitter.Done = true;

				emitter = new GodCurseEmitter(Target, God.FromName("Ravinder"));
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
			bool ended = base.End(possessing);

			if (ended)
			{
				if (emitter != null)
					Engine.ParticleSystem.Remove(emitter);
			}

			return ended;
		}

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			// Only the attributes in CoreAttributes at this moment get the modifier. Target is not
			// null-checked here, unlike in RemoveEffects.
			foreach(var c in Target.CoreAttributes)
			{
				c.AddModifier(new ForsakenMod());
			}
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			if (Target != null)
			{
				// CoreAttributes is enumerated again at removal time, with a fresh ForsakenMod
				// passed for each attribute.
				foreach(var c in Target.CoreAttributes)
					c.RemoveModifier(new ForsakenMod());
			}
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public static string BuffName { get { return name; } }
		public static string BuffDesc { get { return "Ravinder's curse reduces all core attributes by 5."; } }
	}
}
