/*
 * Drives a fireball attack whose emitters are scaled each frame from one shared size factor. The
 * ball floats up from the caster, pauses, swells, pauses again, then flies in a hopping arc to the
 * target. Finish adds an impact flash, a fire burst, a camera shake and a boom unless the
 * animation was cancelled. Each frame, Animate adds the elapsed time to a per-stage clock and lets
 * the current stage method return the position and update the size factor. Stage methods advance
 * the stage themselves once their clock reaches their duration, and Ended waits for the Done
 * stage.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
	public class FireballAnimation : Animation
	{
		/// <summary>
		/// The stages run in declaration order because AdvanceStage increments the enum, and Done
		/// is the terminal value.
		/// </summary>
		private enum FireballStage
		{
			Float,
			Pause1,
			Grow1,
			Pause3,
			Fling,
			Done
		}

		private static TimeSpan floatDuration = TimeSpan.FromSeconds (0.2);
		private static TimeSpan pauseDuration = TimeSpan.FromSeconds (0.25);
		private static TimeSpan growDuration = TimeSpan.FromSeconds (0.35);
		private static TimeSpan flingDuration = TimeSpan.FromSeconds (0.67);

		private FireballCoreEmitter core;
		private FireballEmitter emitter;
		private FireballSmokeEmitter smoke;
		private MagicEmitter magic;
		private IEntity target;
		private Vector3D to;
		private Vector3D from;
		private Vector3D floatPos;
		private Hop arc;
		private Vector3D lastPosition;

		private float emitterSize;
		private float emitterSpread;
		private float coreSize;
		private float smokeSize;
		private TimeSpan magicInterval;

		private EasingFormula floatEase = new SineEase (EaseMode.Out);
		private EasingFormula flingEase = new SineEase (EaseMode.In);
		private EasingFormula growEase = new BackEase (3, EaseMode.Out);
		private EasingFormula magicEase = new PowerEase (3, EaseMode.In);

		private float size = 0.1f;
		private FireballStage stage;
		private TimeSpan stageTime;

		/// <summary>
		/// The base duration of 0.2 + 0.35 + 0.67 = 1.22 s leaves out the two 0.25 s pauses, so
		/// Ended also waits for the stage sequence.
		/// </summary>
		public FireballAnimation (IEntity entity, Vector3D to) : base (AnimationType.Attack, entity, floatDuration + growDuration + flingDuration)
		{
			emitter = new FireballEmitter ();
			core = new FireballCoreEmitter ();
			smoke = new FireballSmokeEmitter ();
			magic = new MagicEmitter (TimeSpan.Zero);
			arc = new Hop (128, flingDuration);

			this.to = to;

			// The base emitter values are saved so that each frame scales from the originals
			// instead of compounding the previous frame's scaling.
			emitterSize = emitter.Size;
			emitterSpread = emitter.Spread;
			coreSize = core.Size;
			smokeSize = smoke.Size;
			magicInterval = magic.EmitInterval;
		}

		/// <summary>
		/// The target's world position is taken now and read again in Start, in case the target has
		/// moved.
		/// </summary>
		public FireballAnimation (IEntity entity, IEntity target) : this (entity, Renderer.EntityToWorld (target))
		{
			this.target = target;
		}

		private Vector3D Pause (TimeSpan elapsed)
		{
			// The pause holds the ball at its last position until pauseDuration has passed.
			if (stageTime >= pauseDuration) {
				AdvanceStage ();
			}

			return lastPosition;
		}

		private Vector3D Float (TimeSpan elapsed)
		{
			float alpha = Calc.Clamp ((float)stageTime.Divide (floatDuration), 0, 1);

			// When the stage ends, the value for alpha 1 is still returned for this frame.
			if (alpha >= 1) {
				AdvanceStage ();
			}

			// The size factor grows from 0.1 to 0.4 while floating.
			size = MathHelper.Lerp (0.1f, 0.4f, alpha);
			return Vector3D.Lerp (from, floatPos, floatEase.Ease (alpha));
		}

		private Vector3D Grow (TimeSpan elapsed, int index)
		{
			float alpha = Calc.Clamp ((float)stageTime.Divide (growDuration), 0, 1);

			if (alpha >= 1) {
				AdvanceStage ();
			}

			// The back ease overshoots, so the size can briefly exceed 1 before settling.
			size = MathHelper.Lerp (0.4f, 1f, growEase.EaseF (alpha));
			return floatPos;
		}

		private Vector3D Fling (TimeSpan elapsed)
		{
			float alpha = Calc.Clamp ((float)stageTime.Divide (flingDuration), 0, 1);
			Vector3D position;

			if (alpha >= 1) {
				AdvanceStage ();
			}

			// The hop's height is added above the straight line from floatPos to the target.
			arc.Update (elapsed);

			position = Vector3D.Lerp (floatPos, to, Calc.Clamp (alpha, 0, 1));
			position.Y += Renderer.HeightToWorld ((float)arc.Height);
			// The size factor doubles from 1 to 2 during the flight.
			size = MathHelper.Lerp (1f, 2f, alpha);

			return position;
		}

		private void AdvanceStage ()
		{
			// Any time beyond the old stage's duration is dropped rather than carried into the
			// next stage.
			stageTime = TimeSpan.Zero;
			stage++;

			if (stage == FireballStage.Grow1) {
				PlaySound ("sound_magic", 0f);
			}
		}

		public override void Animate (TimeSpan elapsed)
		{
			base.Animate (elapsed);
			stageTime += elapsed;

			// The size used here is the one set on the previous frame, because the stage methods
			// below update it.
			emitter.Size = emitterSize * size;
			emitter.Spread = emitterSpread * size;
			core.Size = coreSize * size;
			smoke.Size = smokeSize * size;

			Vector3D position = lastPosition;

			switch (stage) {
				case FireballStage.Float: position = Float (elapsed); break;
				case FireballStage.Grow1: position = Grow (elapsed, 1); break;
				case FireballStage.Pause1:
				case FireballStage.Pause3: position = Pause (elapsed); break;
				case FireballStage.Fling: position = Fling (elapsed); break;
			}

			emitter.Position = position;
			core.Position = emitter.Position;
			// The smoke uses the previous frame's position, so it trails one frame behind the
			// ball.
			smoke.Position = lastPosition;
			lastPosition = position;
			// The magic interval shrinks from 4× to 0.5× the base value as time goes from 0 to
			// 1.22 - 0.335 = 0.885 s. At about 0.44 s it is roughly 2.25× the base.
			magic.EmitInterval = TimeSpan.FromSeconds (MathHelper.Lerp (
				(float)(magicInterval.TotalSeconds * 4),
				(float)(magicInterval.TotalSeconds / 2),
				Calc.Clamp ((float)time.Divide (duration - flingDuration.Divide (2)), 0, 1)
			));
		}

		public override void Start ()
		{
			base.Start ();

			// Smoke is only started when particle sorting is enabled.
			if (Engine.ParticleSortQuality != ParticleSortQuality.None) {
				smoke.Start ();
			}

			core.Start ();
			emitter.Start ();

			Parent.AttachEmitter (magic);
			magic.Start ();
			magic.EmitInterval = magicInterval.Multiply (4);

			// The ball starts at 70% of the caster's height. floatPos is the top of the caster
			// plus 75 height units.
			from = Renderer.EntityToWorld (Parent);
			from.Y += Renderer.EntityWorldHeight (Parent) * 0.7;
			lastPosition = from;

			floatPos = from;
			floatPos.Y += (Renderer.EntityWorldHeight (Parent) * 0.3) + Renderer.HeightToWorld (75);

			if (target != null) {
				to = Renderer.EntityToWorld (target);
			}

			PlaySound ("sound_magic", -0.0625f);
			stage = FireballStage.Float;
		}

		private void PlaySound (string name, float? pitch = null)
		{
			Sound sound = Resources.GetSound (name);

			if (sound != null) {
				sound.Play (1f, 0f, pitch);
			}
		}

		public override void Finish ()
		{
			base.Finish ();

			core.Done = true;
			emitter.Done = true;
			smoke.Done = true;
			magic.Done = true;

			// The impact effects appear only on a natural end, not after a cancel.
			if (!cancelled) {
				ImpactEmitter flash = new ImpactEmitter (to, null, 60) {
					Spread = 2f,
					Size = 1f
				};
				flash.Start ();

				ImpactEmitter emitter = new ImpactEmitter (to, Resources.GetTexture ("particle_fire"), 20) {
					Spread = 1.25f,
					Size = 1.25f
				};
				emitter.Start ();

				Engine.Renderer.Camera.Shake (2f, false, null, null, true);
				PlaySound ("sound_bigboom");
			}
		}

		public override bool Ended {
			get {
				return base.Ended && stage == FireballStage.Done;
			}
		}
	}
}
