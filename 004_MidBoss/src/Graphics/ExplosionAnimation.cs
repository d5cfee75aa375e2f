/*
 * Plays a two-stage explosion on an entity, lasting the sum of both stage times. Start positions
 * and starts a fireball and a core emitter and loops a furnace sound. Over stage 0 both emitters
 * grow and brighten while the loop ramps in volume and pitch. At the stage boundary Animate plays
 * impact sounds, spawns inferno and smoke effects and resolves the attack. Stage 1 then swells and
 * fades the fireballs. Finish stops the loop and marks both emitters done.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class ExplosionAnimation : Animation
	{
		private static TimeSpan stage0Time = TimeSpan.FromSeconds(1.75);
		private static TimeSpan stage1Time = TimeSpan.FromSeconds(0.25);

		private float coreSize = 0.8f, fireSize = 1f, sfxEndPitch = 0.75f;
		private EasingFormula alphaEase = new CircleEase(EaseMode.Out);

		private FireballCoreEmitter core;
		private FireballEmitter emitter;
		private int stage;
		private SFXInstance sfx;
		/// <summary>
		/// Neither field is set in this class, so both stay 0; stage 0 ramps volume from it to 1
		/// and pitch to sfxEndPitch.
		/// </summary>
		private float sfxStartVol, sfxStartPitch;
		private BaseAttack attack;

		public ExplosionAnimation(IEntity source, BaseAttack attack) : base(AnimationType.Attack, source, ExplosionAnimation.stage0Time + ExplosionAnimation.stage1Time)
		{
			// Created without an owner; Start gives both emitters their world position.
			this.emitter = new FireballEmitter(null, null) { AlwaysOnTop = true };
			this.core = new FireballCoreEmitter(null, null) { AlwaysOnTop = true };
			this.attack = attack;
		}

		public override void Start()
		{
			base.Start();

			if (cancelled == false)
			{
				this.Parent.Shake(12, ExplosionAnimation.stage0Time, true, true);
				this.emitter.Size = this.fireSize * 0.1f;
				this.core.Size = this.coreSize * 0.1f;
				this.emitter.Alpha = this.core.Alpha = 0.2f;
				// Places the fireball 40% of the entity's world height above its base position.
				this.emitter.Position = this.core.Position = (Vector3D)Renderer.EntityToWorld(this.Parent) + new Vector3D(0, Renderer.EntityWorldHeight(this.Parent) * 0.4, 0);
				this.core.Start();
				this.emitter.Start();
				Sound sound = (Resources.GetSound("sound_furnace"));
				if (sound != null)
				{
					this.sfx = sound.Play(this.sfxStartVol, 0, this.sfxStartPitch);
					sfx.Instance.IsLooped = true;
				}
			}

		}

		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);

			// Incrementing stage makes this run once. The stage-1 branch below then runs in the
			// same frame.
			if (this.stage == 0 && this.time >= ExplosionAnimation.stage0Time)
			{
				this.stage++;
				Sound sound = Resources.GetSound("sound_bigboom");
				if (sound != null)
				{
					sound.Play(1, 0, -0.5f);
					sound.Play(1, 0, -1f);
				}

				sound = Resources.GetSound("sound_burning");
				if (sound != null)
				{
					sound.Play(1, 0, -0.5f);
					sound.Play(1, 0, 0.5f);
				}

				InfernoAnimation.StartInfernoEmitters(Parent, 0.6f);

				var sprayEmitter = new SprayEmitter(Parent, new[] { Resources.GetTexture("particle_fire") });
				sprayEmitter.Size = 0.3f;

				new FireballSmokeEmitter
				{
					Position = (Vector3D)Renderer.EntityToWorld(this.Parent) + new Vector3D(0.1, Renderer.EntityWorldHeight(this.Parent) * 0.5, 0.1),
					EmitDuration = ExplosionAnimation.stage1Time.Multiply(2)
				}.Start();
				
				// The attack's effect lands at the moment of the blast, and only if the animation
				// was not cancelled.
				if (attack != null && !cancelled)
					this.attack.Resolve();
			}

			if (this.stage == 0)
			{
				// At 0.875 s, amount is 0.5: fire size 1.8, core size 0.8 × 2.05 = 1.64, alpha
				// 0.6.
				var amount = (float)Calc.Clamp(this.time.Divide(ExplosionAnimation.stage0Time), 0, 1);
				this.emitter.Size = this.fireSize * Calc.Lerp(0.1f, 3.5f, amount);
				this.core.Size = this.coreSize * Calc.Lerp(0.1f, 4f, amount);
				this.emitter.Alpha = this.core.Alpha = Calc.Lerp(0.2f, 1f, amount);
				if (this.sfx != null)
				{
					this.sfx.BaseVolume = Calc.Lerp(this.sfxStartVol, 1f, amount);
					this.sfx.Instance.Pitch = Calc.Lerp(this.sfxStartPitch, this.sfxEndPitch, amount);
				}
			}
			else if (this.stage == 1)
			{
				// At 1.875 s, amount is 0.5 and the fire size is 26.75, on its way to 50.
				var amount = (float)Calc.Clamp((this.time - ExplosionAnimation.stage0Time).Divide(ExplosionAnimation.stage1Time), 0, 1);
				this.emitter.Size = this.fireSize * Calc.Lerp(3.5f, 50f, amount);
				this.core.Size = this.coreSize * Calc.Lerp(4f, 50f, amount);
				// Alpha follows the circle-eased amount rather than the linear one.
				this.emitter.Alpha = this.core.Alpha = Calc.Lerp(1, 0, this.alphaEase.EaseF(amount));
				if (this.sfx != null)
					this.sfx.BaseVolume = Calc.Lerp(1, 0f, amount);
			}
		}

		public override void Finish()
		{
			base.Finish();

			if (this.sfx != null)
				this.sfx.Instance.Stop();
			// Flags the emitters as done so they stop.
			this.emitter.Done = this.core.Done = true;
		}
	}
}
