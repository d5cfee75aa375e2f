/*
 * Blessing from the god looked up as "Devyn". It shows a buff emitter on its target and adds to
 * magical damage only through GetDamageMultiplier, with no attribute modifiers. Start builds the
 * emitter via ReloadGraphics. End removes it from the particle system only when the base confirms
 * the effect ended.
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
	public class EssenceBurn : StatusEffect
	{
		private const string name = "Essence Burn";
		private const StatusStackType stacking = StatusStackType.Replace;

		public const int Duration = 0;

        private GodBuffEmitter emitter;

		public EssenceBurn() : 
                base(null, name, "status_devyn", stacking, TimeSpan.FromSeconds(0), true, true)
		{
		}

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

            if (Target != null)
			{
				// The previous emitter is flagged done first, so reloading replaces it instead of
				// stacking a second one.
				if (emitter != null)
					emitter.Done = true;

				emitter = new GodBuffEmitter(Target, God.FromName("Devyn"), true);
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

		public override double GetDamageMultiplier(Combat.IAttackable victim, Combat.DamageType damageType, bool critical, bool isProc, bool isRanged)
		{
			// Returns 0.10 for Magical damage and 0 for every other type. The victim, critical,
			// proc and ranged arguments have no influence.
			return damageType == Combat.DamageType.Magical ? 0.10 : 0;
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public static string BuffName { get { return name; } }
		public static string BuffDesc { get { return "Devyn has blessed you with essence burn, you deal +10% magic damage."; } }
	}
}
