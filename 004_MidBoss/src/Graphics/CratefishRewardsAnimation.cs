/*
 * Spawns a reward crate on the king's tile and animates it through four timed stages: an arcing,
 * spinning rise, a hover, a drop to the ground, and a landing with particles and sounds. Animate
 * turns the elapsed time into a stage index and a 0–1 progress. Any stage that a large time step
 * jumps over is first run at full progress, so its end state is still applied. Start must run
 * before Animate because it creates the crate, and Finish runs every remaining stage to
 * completion.
 */
using System;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Environments;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
	public class CratefishRewardsAnimation : Animation
	{
		private static TimeSpan flyUpTime = TimeSpan.FromSeconds (0.75);
		private static TimeSpan hoverTime = TimeSpan.FromSeconds (0.5);
		private static TimeSpan fallDownTime = TimeSpan.FromSeconds (0.3);
		private static TimeSpan pauseTime = TimeSpan.FromSeconds (1);

		private IStaticObject king;
		private CratefishRewardCrate crate;
		private int stage;
		private float flyHeight;

		private EasingFormula flyHeightEase = new CircleEase (EaseMode.Out);
		private EasingFormula fallEase = new QuadraticEase (EaseMode.In);
		private bool crateSoundPlayed;

		/// <summary>
		/// The base duration is the sum of the four stages: 0.75 + 0.5 + 0.3 + 1 = 2.55 seconds.
		/// </summary>
		public CratefishRewardsAnimation (IStaticObject king, IMobile source) : base (AnimationType.Other, source, flyUpTime + hoverTime + fallDownTime + pauseTime)
		{
			this.king = king;
			flyHeight = 150f;
		}

		public override void Start ()
		{
			base.Start ();
			// The crate starts invisible (Alpha 0) at the king's position, and FlyUp fades it in.
			crate = (CratefishRewardCrate)Spawner.SpawnEntity (typeof (CratefishRewardCrate), Parent.World, king.X, king.Y);
			crate.Seed = 10;
			crate.Alpha = 0f;
		}

		public override void Animate (TimeSpan elapsed)
		{
			base.Animate (elapsed);

			int currentStage;
			float stageAlpha;

			if (time < flyUpTime) {
				currentStage = 0;
				stageAlpha = (float)time.Divide (flyUpTime);
			} else if (time < flyUpTime + hoverTime) {
				currentStage = 1;
				stageAlpha = (float)(time - flyUpTime).Divide (hoverTime);
			} else if (time < flyUpTime + hoverTime + fallDownTime) {
				currentStage = 2;
				stageAlpha = (float)(time - flyUpTime - hoverTime).Divide (fallDownTime);
			} else {
				currentStage = 3;
				stageAlpha = (float)(time - flyUpTime - hoverTime - fallDownTime).Divide (pauseTime);
			}

			// After the last stage, time can run past pauseTime, so the progress is clamped to
			// keep stage effects within 0–1.
			stageAlpha = Calc.Clamp (stageAlpha, 0f, 1f);

			// This is the catch-up loop. For example, if stage is 0 and time jumps to 1.4 s, which
			// is past 0.75 + 0.5, then FlyUp(1) and Hover(1) run, and then FallDown runs at (1.4 -
			// 1.25) / 0.3 ≈ 0.5.
			while (stage != currentStage) {
				switch (stage) {
					case 0: FlyUp (1); break;
					case 1: Hover (1); break;
					case 2: FallDown (1); break;
					case 3: Pause (1); break;
				}

				stage++;
			}

			switch (stage) {
				case 0: FlyUp (stageAlpha); break;
				case 1: Hover (stageAlpha); break;
				case 2: FallDown (stageAlpha); break;
				case 3: Pause (stageAlpha); break;
			}
		}

		private void FlyUp (float alpha)
		{
			Vector3 kingPos = new Vector3 (king.X + 0.5f, 0, king.Y + 0.5f);
			// For example, with the king at (5,5) and the parent at (5,6), offset is (1,2). The
			// target is then X = 5.5 - 1 + 1.5 = 6.0 and Z = 4.5 + 3 = 7.5.
			Vector2 offset = new Vector2 (Parent.X, Parent.Y) - new Vector2 (king.X - 1, king.Y - 1);
			Vector3 height = new Vector3 (kingPos.X - 1 + offset.X * 1.5f, flyHeight, kingPos.Z - 1 + offset.Y * 1.5f);

			// X and Z move linearly, while the height follows a circular ease-out, so the crate
			// climbs fast and slows near the top.
			Vector3 position = new Vector3 (
					MathHelper.Lerp (kingPos.X, height.X, alpha),
					MathHelper.Lerp (kingPos.Y, height.Y, flyHeightEase.EaseF (alpha)),
					MathHelper.Lerp (kingPos.Z, height.Z, alpha)
			);

			crate.DisplayPosition = new Vector2 (position.X, position.Z);
			crate.Height = (int)position.Y;
			// Alpha times 5 makes the crate fully opaque after the first 20% of the rise.
			crate.Alpha = Calc.Clamp (alpha * 5f, 0f, 1f);
			// The eased progress times 2π times 3 gives three full turns over the rise.
			crate.Rotation = flyHeightEase.EaseF (alpha) * MathHelper.TwoPi * 3f;

			// The sound plays at most once. If FlyUp is first reached through catch-up with alpha
			// 1, it is never played, because FlyUp is not called again.
			if (alpha < 1f && !crateSoundPlayed) {
				Sound sound = Resources.GetSound ("sound_jump");

				if (sound != null) {
					sound.Play (1f, 0f, -0.6f);
				}

				crateSoundPlayed = true;
			}
		}

		private void Hover (float alpha)
		{
			crate.Rotation = 0;
		}

		private void FallDown (float alpha)
		{
			// Only the height changes while falling. The quadratic ease-in speeds up the drop, and
			// the horizontal position stays where FlyUp left it.
			crate.Height = (int)MathHelper.Lerp (flyHeight, 0f, fallEase.EaseF (alpha));
		}

		private void Pause (float alpha)
		{
			// Pause runs on every frame of the last stage, and its body only acts while the crate
			// exists and is not dead.
			if (crate != null && !crate.IsDead) {
				ImpactEmitter emitter = new ImpactEmitter (Renderer.EntityToWorld (crate), null, 40);
				emitter.Start ();

				// The crate's grid position is snapped to the truncated spot where it landed
				// before it is destroyed.
				crate.SetPosition (new Point ((int)crate.DisplayPosition.X, (int)crate.DisplayPosition.Y));
				crate.Destroy (true);
				crate.Alpha = 0f;

				Sound sound = Resources.GetSound ("sound_bigboom");

				if (sound != null) {
					sound.Play (0.5f, 0f, 1f);
				}

				sound = Resources.GetSound ("sound_bodyslam");

				if (sound != null) {
					sound.Play (1f, 0f, null);
				}

				sound = Resources.GetSound ("sound_hit");

				if (sound != null) {
					sound.Play (1f, 0f, null);
				}
			}
		}

		public override void Finish ()
		{
			base.Finish ();

			// Finish drives stage up to 4, running each unfinished stage at full progress so the
			// landing always happens.
			while (stage < 4) {
				switch (stage) {
					case 0: FlyUp (1); break;
					case 1: Hover (1); break;
					case 2: FallDown (1); break;
					case 3: Pause (1); break;
				}

				stage++;
			}
		}
	}
}
