/*
 * Curse status tied to the god looked up as "Stack". It attaches a curse particle emitter to its
 * target and, for non-player targets only, adds an EntropyMod to mana, stamina and health. Start
 * calls ReloadGraphics so the emitter exists as soon as the effect begins. End removes the emitter
 * from the particle system only when the base reports that the effect really ended. ApplyEffects
 * assumes a target with all three pools, while RemoveEffects tolerates a null target or a null
 * pool.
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
	public class Entropy : StatusEffect
	{
		private const string name = "Entropy";
		private const StatusStackType stacking = StatusStackType.Replace;

		public const int Duration = 0;

        private GodCurseEmitter emitter;

		public Entropy() : 
			base(null, name, "status_stack", stacking, TimeSpan.FromSeconds(Duration), false, true)
		{
		}

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

			if (Target != null)
			{
				// Marking the earlier emitter done before replacing it keeps a second reload from
				// leaving the old emitter active beside the new one.
				if (emitter != null)
					emitter.Done = true;

				emitter = new GodCurseEmitter(Target, God.FromName("Stack"));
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

			// Player targets are skipped entirely, so only non-players get the modifiers.
			if (!Target.IsPlayer)
			{
				Target.Mana.AddModifier(new EntropyMod());
				Target.Stamina.AddModifier(new EntropyMod());
				Target.Health.AddModifier(new EntropyMod());
			}
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			// Each removal passes a new EntropyMod rather than the instance added in ApplyEffects.
			// Each pool is checked separately, so a missing one does not block the others.
			if (Target != null && Target.Mana != null)
				Target.Mana.RemoveModifier(new EntropyMod());
			if (Target != null && Target.Stamina != null)
				Target.Stamina.RemoveModifier(new EntropyMod());
			if (Target != null && Target.Health != null)
				Target.Health.RemoveModifier(new EntropyMod());
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public static string BuffName { get { return name; } }
		public static string BuffDesc { get { return "Stack's curse has eroded your equipment's attribute bonuses by 20%."; } }
	}
}
