/*
 * Three PauseAction subclasses drive the renderer's shared fade level and fade colour over time,
 * using the StartTime that PauseAction records at Start. FadeAction ramps the level up to full,
 * holds it, then ramps it back down. FadeOutAction and FadeInAction each ramp in one direction.
 * When they finish, they snap to their end value, or they restore the level captured at Start if
 * they were cancelled.
 */
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using System;

namespace MidBoss.Combat
{
	/// <summary>
	/// Fades the screen out, pauses for a bit, then fades back in.
	/// </summary>
	public class FadeAction : PauseAction
	{
		/// <summary>
		/// The three phases together make the pause duration given to the base constructor, so the
		/// action ends when the fade-in phase completes.
		/// </summary>
		private TimeSpan outTime, blackTime, inTime;
		public Color Color { get; set; }

		public FadeAction(IMobile source, TimeSpan outTime, TimeSpan blackTime, TimeSpan inTime)
			: base(source, outTime + blackTime + inTime) {
			this.outTime = outTime;
			this.blackTime = blackTime;
			this.inTime = inTime;
			this.Color = Color.Black;
		}

		public override void Update(TimeSpan totalGameTime) {
			base.Update(totalGameTime);
			TimeSpan elapsed = totalGameTime - StartTime;

			// The colour is rewritten every update, so changing Color mid-action takes effect on
			// the next frame.
			Engine.Renderer.FadeColor = this.Color;

			float fade;
			if (elapsed < outTime) {
				// With outTime of 1s and 0.25s elapsed, the fade is 0.25.
				fade = (float)Calc.Clamp((elapsed).Divide(outTime), 0, 1);
				Engine.Renderer.Fade = fade;
			} else if (elapsed < outTime + blackTime) {
				Engine.Renderer.Fade = 1f;
			} else {
				// Progress is measured from the start of the fade-in phase: with inTime of 2s and
				// 0.5s into that phase, progress is 0.25 and the written fade is 0.75.
				fade = (float)Calc.Clamp((elapsed - outTime - blackTime).Divide(inTime), 0, 1);
				Engine.Renderer.Fade = 1f - fade;
			}
		}

		public override void Finish() {
			base.Finish();
			// Clears the fade however the action ended, including after a cancel.
			Engine.Renderer.Fade = 0;
		}
	}

	/// <summary>
	/// Fades the screen out.
	/// </summary>
	public class FadeOutAction : PauseAction
	{
		private TimeSpan fadeTime;
		public Color Color { get; set; }
		private float startFade;

		public FadeOutAction(IMobile source, TimeSpan time)
			: base(source, time) {
			this.fadeTime = time;
			this.Color = Color.Black;
		}

		public override void Start() {
			// The level showing at start is kept so that a cancelled fade can restore it in
			// Finish.
			startFade = Engine.Renderer.Fade;
			base.Start();
		}

		public override void Update(TimeSpan totalGameTime) {
			base.Update(totalGameTime);
			TimeSpan elapsed = totalGameTime - StartTime;

			Engine.Renderer.FadeColor = this.Color;

			// Past the duration the last written level stays until Finish sets it to full.
			if (elapsed >= fadeTime) { return; }
			float fade = (float)Calc.Clamp((elapsed).Divide(fadeTime), 0, 1);
			Engine.Renderer.Fade = fade;
		}

		public override void Finish() {
			base.Finish();
			// A completed fade ends fully covered, and a cancelled one returns to the level
			// captured at Start.
			if (!Cancelled) {
				Engine.Renderer.Fade = 1f;
			} else {
				Engine.Renderer.Fade = startFade;
			}
		}
	}

	public class FadeInAction : PauseAction
	{
		private TimeSpan fadeTime;
		public Color Color { get; set; }
		private float startFade;

		public FadeInAction(IMobile source, TimeSpan time)
			: base(source, time) {
			this.fadeTime = time;
			this.Color = Color.Black;
		}

		public override void Start() {
			startFade = Engine.Renderer.Fade;
			base.Start();
		}

		public override void Update(TimeSpan totalGameTime) {
			base.Update(totalGameTime);
			TimeSpan elapsed = totalGameTime - StartTime;

			Engine.Renderer.FadeColor = this.Color;

			if (elapsed >= fadeTime) { return; }
			float fade = (float)Calc.Clamp((elapsed).Divide(fadeTime), 0, 1);
			Engine.Renderer.Fade = 1f - fade;
		}

		public override void Finish() {
			base.Finish();
			// A completed fade-in ends fully clear, and a cancelled one returns to the level
			// captured at Start.
			if (!Cancelled) {
				Engine.Renderer.Fade = 0f;
			} else {
				Engine.Renderer.Fade = startFade;
			}
		}
	}
}
