/*
 * Single-use death save blessed by the god looked up as "Ravinder". When the target would die,
 * death is cancelled and a chain is queued: a death animation, a 0.33-second pause, then a
 * reanimation animation. When the last step finishes, the target's health, mana and stamina are
 * set to their maximums and the effect removes itself from the target's buffs. A buff emitter is
 * created by ReloadGraphics through Start and removed in End when the base confirms the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MidBoss.Entities;
using MidBoss.Combat;
using MidBoss.Entities.Abilities;
using MidBoss.GUI;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using MidBoss.Items;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using MidBoss.Environments.Gods;

namespace MidBoss.Entities.StatusEffects
{
	public class Phylactery : StatusEffect
	{
		private const string name = "Phylactery";
		private const StatusStackType stacking = StatusStackType.Replace;

		private GodBuffEmitter emitter;

		public Phylactery() : 
                base(null,
                name,
                "status_ravinder",
                stacking,
                TimeSpan.FromSeconds(0),
                true,
                true)
		{
            // Set in the constructor, so every Phylactery instance carries it.
            ResolveLast = true;
		}

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

			if (Target != null)
			{
				if (emitter != null)
					emitter.Done = true;

				emitter = new GodBuffEmitter(Target, God.FromName("Ravinder"), false);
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

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public static string BuffName { get { return name; } }
		public static string BuffDesc { get { return "Ravinder has blessed you with phylactery, allowing you to come back from death with full health, stamina and mana once."; } }

		public override void OnDyingEffects(ref bool cancelDeath, IMobile source, IEnumerable<IEntity> allSources = null)
		{
            // With no target, cancelDeath is left unchanged and no chain is queued.
            if (Target == null)
                return;

            // cancelDeath is passed by ref, so the caller sees true after this returns. The
            // visible revival happens later, through the queued actions.
            cancelDeath = true;

            // The death animation faces the direction computed from the damage source.
            // DespawnOnFinish is false so the entity is still present for the reanimation that
            // follows.
            AnimationAction dieAction = new AnimationAction(Target, new DeathAnimation(Target, Entity.GetDamageDirection(Target, source))
                { DespawnOnFinish = false });

            // Pause before we regenerate.
            dieAction.Next = new PauseAction(Target, TimeSpan.FromSeconds(0.33));

            dieAction.Next.Next = new AnimationAction(Target, new ReanimationAnimation(Target));
            // The handler is attached to the last link, so the restore runs only after both
            // animations and the pause. Target is checked again in case it was cleared in the
            // meantime.
            dieAction.Next.Next.OnFinish += new ActionFinishHandler((a) =>
            {
                if (Target != null)
                {
                    Target.Health.Current = Target.Health.Max;
                    Target.Mana.Current = Target.Mana.Max;
                    Target.Stamina.Current = Target.Stamina.Max;

                    if (Target.IsPlayer)
                        GameLog.Write(Engine.Colors.BeneficialLog, "You die but by Ravinder's grace are reanimated!");

                    // Removing itself from Buffs is what limits the save to one use.
                    Target.Buffs.Remove(this);
                }
            });

            // The whole chain is inserted through its first action, and each later step is reached
            // through Next.
            ActiveActions.InsertAction(dieAction);
		}
	}
}
