/*
 * Blessing from the god looked up as "Ravinder". It shows a buff emitter on its target and adds
 * 10% to damage against beasts and humanoids through GetDamageMultiplier. Start builds the emitter
 * via ReloadGraphics. End removes it from the particle system only when the base confirms the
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
	public class VoidTouch : StatusEffect
	{
		private const string name = "Void Touch";
		private const StatusStackType stacking = StatusStackType.Replace;

		public const int Duration = 0;

		private GodBuffEmitter emitter;

		public VoidTouch() : 
                base(null, name, "status_ravinder", stacking, TimeSpan.FromSeconds(0), true, true)
		{
		}

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

			if (Target != null)
			{
				// Flagging the old emitter done before creating a new one keeps a single active
				// emitter across reloads.
				if (emitter != null)
					emitter.Done = true;

				emitter = new GodBuffEmitter(Target, God.FromName("Ravinder"), true);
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
			// Victims that are not IMobile fall through to 0.
			var target = victim as IMobile;
			if(target != null)
			{
				// HasFlag matches combined creature types too: a victim typed Beast plus any other
				// flag still returns 0.10. Damage type and the other flags are ignored.
				if(target.Type.HasFlag(CreatureType.Beast) || target.Type.HasFlag(CreatureType.Humanoid))
				{
					return 0.10;
				}
			}
			return 0;
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}

        public static string BuffName { get { return name; } }
        public static string BuffDesc { get { return "Ravinder has blessed you with void touch, you deal +10% damage to humanoids and beasts."; } }
    }
}
