/*
 * Runs a timed boss death sequence driven by the base class's `time`. For the first three seconds
 * a possess emitter flows from the boss to the player's mobile while the camera shakes, a looping
 * furnace sound swells and the screen fades toward white. A one-second hold follows, and the
 * screen then fades back in over a quarter second. At that point, once only, the loop stops, the
 * "Imp" form learns an ability, and nearby mobiles are damaged. Finish resets the fade, stops the
 * loop and, if the boss is still loaded, grants doubled experience and unloads it.
 */
using System;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
	/// <summary>Plays the special rampage death animation for the Chimera boss.</summary>
	public class BossDeathAnimation : Animation
	{
		bool powerTransferStarted;
		static readonly TimeSpan powerTransferDuration = TimeSpan.FromSeconds(3);
		static readonly TimeSpan fadeOutTime = TimeSpan.FromSeconds(1.5);
		static readonly TimeSpan fadeTime = TimeSpan.FromSeconds(1);
		static readonly TimeSpan fadeInTime = TimeSpan.FromSeconds(0.25);
		Galsavel.Framework.Xna.Audio.SFXInstance burning;
		bool exploded;

		/// <summary>Creates a new instances of this class.</summary>
		/// <param name="entity">The target of animation.</param>
		public BossDeathAnimation(IEntity entity) : base(AnimationType.Other, entity, powerTransferDuration + fadeTime + fadeInTime)
		{
			// The base duration is 3 + 1 + 0.25 = 4.25s, and this adds 3s more, giving 7.25s. From
			// 4.25s onward the last branch holds the fade at 0 with a black fade color.
			duration += powerTransferDuration;
		}
		
		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);
			// Setup runs on the first Animate call only, guarded by this flag.
			if (!powerTransferStarted)
			{
				powerTransferStarted = true;
				var emitter = new PossessEmitter(Parent, Engine.Player.Mobile, powerTransferDuration, null, false) { IsAttackEmitter = false };
				Engine.Player.Mobile.AttachEmitter(emitter);
				emitter.Start();

				Engine.Renderer.Camera.Shake(0.4f, emitter.EmitDuration.Multiply(1.25), true);
				var se = Resources.GetSound("sound_depossess");
				if (se != null)
				{
					se.Play();
					se.Play(pitch: -0.5f);
				}
				var se2 = Resources.GetSound("sound_furnace");
				if (se2 != null)
				{
					// The loop plays until it is stopped by the explosion or by Finish.
					burning = se2.Play(0, 0);
					burning.Instance.IsLooped = true;
				}
				Engine.Renderer.FadeColor = Color.White;
			}
			if (time > powerTransferDuration)
			{
				((Chimera)Parent).DyingEffectOverride = true;
				// After the transfer phase the boss is hidden and its dying effect is overridden.
				Parent.Alpha = 0;
			}

			if (time < powerTransferDuration)
			{
				// The fade ramps from 0 at 1.5s to 1 at 3s. For example, at 2.25s it is (2.25 -
				// 1.5) / 1.5 = 0.5.
				Engine.Renderer.Fade = (float)Calc.Clamp((time - (powerTransferDuration - fadeOutTime)).Divide(fadeOutTime), 0, 1);
				if (burning != null)
					burning.BaseVolume = (float)Calc.Clamp(time.TotalSeconds, 0, 1);
			}
			else if (time < powerTransferDuration + fadeTime)
				return;
			else if (time < powerTransferDuration + fadeTime + fadeInTime)
			{
				// The fade falls from 1 at 4s to 0 at 4.25s.
				Engine.Renderer.Fade = 1 - (float)Calc.Clamp((time - powerTransferDuration - fadeTime).Divide(fadeInTime), 0, 1);
				if (!exploded)
				{
					exploded = true;
					if (burning != null)
						burning.Instance.Stop();
					var mobile = Parent as IMobile;
					if (Engine.Player != null && mobile != null)
					{
						Engine.Player.LearnAbilityOnForm("Imp", new MidBoss.Entities.Abilities.VoidKeeper(Engine.Player.Mobile));
						if (Engine.Player.Mobile != null)
							ConscriptSpawnAnimation.StartSummonEmitter(Engine.Player.Mobile);
					}
					var se = Resources.GetSound("sound_bigboom");
					if (se != null)
					{
						se.Play(pitch: -0.5f);
						se.Play(pitch: -1);
					}
					UnloadNearbyEntities();
				}
			}
			else
			{
				Engine.Renderer.Fade = 0;
				Engine.Renderer.FadeColor = Color.Black;
			}
		}

		private void UnloadNearbyEntities()
		{
			foreach (var entity in Engine.Player.Mobile.World.GetEntitiesAround(Engine.Player.Mobile))
			{
				var mobile = entity as IMobile;
				// Every mobile except the boss and the player's mobile takes 9999 fire damage.
				if (mobile != null && mobile != Parent && mobile != Engine.Player.Mobile)
					mobile.TakeDamage(9999, false, true, DamageType.Fire, Entity.GetDamageDirection(mobile, Engine.Player.Mobile), Engine.Player.Mobile);
			}
		}

		public override void Finish()
		{
			base.Finish();
			Engine.Renderer.Fade = 0;
			Engine.Renderer.FadeColor = Color.Black;
			if (burning != null)
				burning.Instance.Stop();
			// The entity check keeps experience and unloading from running if the boss is already
			// gone.
			if (Parent.World.Entities.ContainsKey(Parent.ID))
			{
				Engine.Player.GainExperienceFrom((IMobile)Parent, Engine.GetExpMultiplier(Engine.Player) * 2);
				Parent.World.UnloadEntity(Parent);
				UnloadNearbyEntities();
			}
			var mobile = Parent as IMobile;
			if (Engine.Player != null && mobile != null)
			{
				Engine.Player.LearnAbilityOnForm("Imp", new MidBoss.Entities.Abilities.VoidKeeper(Engine.Player.Mobile));
			}
		}
	}
}
