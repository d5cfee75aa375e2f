/*
 * Blessing from the god looked up as "Stack". It shows a buff emitter on its target and, for
 * non-player targets only, adds a PrecisionEngineeringMod to mana, stamina and health. Start calls
 * ReloadGraphics so the emitter is built as soon as the effect begins. End removes the emitter
 * only when the base reports the effect ended. Applying assumes a target with all three pools,
 * while removal checks the target and each pool before touching it.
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
	public class PrecisionEngineering : StatusEffect
	{
		private const string name = "Precision Engineering";
		private const StatusStackType stacking = StatusStackType.Replace;

		public const int Duration = 0;

        private GodBuffEmitter emitter;

		public PrecisionEngineering() : 
			base(null, name, "status_stack", stacking, TimeSpan.FromSeconds(Duration), true, true)
		{
		}

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

			if (Target != null)
			{
				// The earlier emitter is flagged done before being replaced, so reloading does not
				// leave two emitters active.
				if (emitter != null)
					emitter.Done = true;

				emitter = new GodBuffEmitter(Target, God.FromName("Stack"), true);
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

			// Players are excluded, so only non-player targets receive the three modifiers.
			if (!Target.IsPlayer)
			{
				Target.Mana.AddModifier(new PrecisionEngineeringMod());
				Target.Stamina.AddModifier(new PrecisionEngineeringMod());
				Target.Health.AddModifier(new PrecisionEngineeringMod());
			}
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			// Each removal passes a new PrecisionEngineeringMod, and each pool is guarded on its
			// own so a missing pool skips only that step.
			if (Target != null && Target.Mana != null)
				Target.Mana.RemoveModifier(new PrecisionEngineeringMod());
			if (Target != null && Target.Stamina != null)
				Target.Stamina.RemoveModifier(new PrecisionEngineeringMod());
			if (Target != null && Target.Health != null)
				Target.Health.RemoveModifier(new PrecisionEngineeringMod());
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public static string BuffName { get { return name; } }
		public static string BuffDesc { get { return "Stack has blessed you with precision engineering, item attribute bonuses are increased by 10%."; } }
	}
}
