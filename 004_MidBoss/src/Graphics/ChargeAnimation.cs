/*
 * Animates a charge-up as three short vertical hops in place, each landing with dust, camera shake
 * and an optional thump. This is followed by a slide toward the target that stops about √2 units
 * short of it. Each hop lasts a quarter of the animation's duration, which comes from the charge
 * sound's length. hopCount, incremented once in Start and once per finished hop, drives the
 * sequence. Start must run before Animate, because it sets from and hopMove.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class ChargeAnimation : Animation
	{
		private Sound sound;
		private TimeSpan hopTime;
		private TimeSpan hopElapsed;
		private Hop hop;
		private int hopCount;
		private IAttackable target;
		private Vector2 hopMove;
		private Vector2 from;
		private Sound thumpSound;
		private float thumpPitch;

		public ChargeAnimation(IEntity entity, IAttackable target, Sound chargeSound = null) :
			base(AnimationType.Attack, entity, (chargeSound ?? Resources.GetSound("sound_charge")).Duration)
		{
			// With no custom sound, thumpSound is loaded and also becomes sound. With a custom
			// sound, thumpSound stays null, and Start plays the custom sound once instead of
			// thumps.
			this.sound = chargeSound ?? (thumpSound = Resources.GetSound("sound_charge_thump"));
			
			// Four equal slots: three hops, then the slide.
			hopTime = Duration.Divide(4d);
			hop = new Hop(10, hopTime);
			this.target = target;

			if (thumpSound != null)
				thumpPitch = (float)(((System.Random)new MersenneTwister()).NextDouble() * .1);
		}

		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);

			hopElapsed += elapsed;

			hop.Update(elapsed);

			// True once three hops have finished, which selects the sliding part.
			bool hopping = hopCount > 2;

			if (hop.Done)
			{
				if (hopCount < 3)
				{
					if (hopping)
						from += hopMove;

					hop = new Hop(hopping ? 12 : 8, hopTime);

					// Simulate pass
					while (hopElapsed >= hopTime)
						hopElapsed -= hopTime;

					hop.Update(hopElapsed);
				}

				// Landing effects happen only for the first three completions; later frames only
				// increment hopCount.
				if (hopCount <= 3)
				{
					Parent.Height = 0;

					var emitter = new ImpactEmitter(Parent, null, 15, true);
					emitter.Start();

					float shake = 0;
					var mobile = Parent as IMobile;

					if (mobile != null)
					{
						// Tiny and Small mobiles get no shake; non-mobile entities get 0.125.
						switch (mobile.Size)
						{
							case EntitySize.Medium:
								shake = 0.15f;
								break;

							case EntitySize.Large:
								shake = 0.3f;
								break;

							case EntitySize.Huge:
								shake = 0.5f;
								break;
						}
					}
					else
						shake = 0.125f;

					Engine.Renderer.Camera.Shake(shake);

					if (thumpSound != null)
						thumpSound.Play(1, 0, thumpPitch);
				}

				hopCount++;
			}

			if (hopping)
			{
				// The slide progress is hopElapsed divided by hopTime, clamped to 0..1.
				float lerp = Calc.Clamp((float)hopElapsed.Divide(hopTime), 0, 1);

				Parent.DisplayPosition = Vector2.Lerp(from, from + hopMove, lerp);
			}

			Parent.Height = Calc.Floor(hop.Height);
		}

		public override void Start()
		{
			base.Start();

			if (sound != null && thumpSound == null)
				sound.Play();

			// Counts the hop that starts now, so the first completion sees hopCount 1.
			hopCount++;

			if (target != null && Parent != null)
			{
				var move = target.DisplayPosition - Parent.DisplayPosition;
				
				if (move != Vector2.Zero)
				{
					var norm = move;

					if (norm != Vector2.Zero)
						norm.Normalize();

					// Shortens the path by √2 along its direction. A target 5 units away ends up
					// 3.59 units of travel away. Anything within √2 (an adjacent diagonal tile)
					// gives no movement.
					var mult = (float)Math.Sqrt(2f);

					if (move.Length() > norm.Length() * mult)
						move -= norm * mult;

					else
						move = Vector2.Zero;

					hopMove = move;
				}
			}

			from = Parent.DisplayPosition;
		}

		public override void Finish()
		{
			base.Finish();
			// Ensures the parent ends on the ground whatever hop was in progress.
			Parent.Height = 0;
		}
	}
}
