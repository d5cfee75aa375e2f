/*
 * Teleports the parent entity over 0.45 s. Start saves the parent's alpha and spawns magic and
 * blink-out effects for the first half. At the halfway point, Animate moves the entity once,
 * optionally turns it, and starts a blink-in emitter at the destination. The saved alpha is
 * restored when that emitter finishes and again in Finish.
 */
using System;
using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Time;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna.Audio;
using MidBoss.Combat;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace MidBoss.Graphics
{
	public class BlinkAnimation : Animation
	{
		bool blinkedIn;
		float? parentAlpha;
		BlinkEmitter blinkEmitter;
		
		public Point Destination { get; set; }
		public Direction? NewDirection { get; set; }
		
		public BlinkAnimation(IEntity source)
			: base(AnimationType.Attack, source, TimeSpan.FromSeconds(0.45))
		{
		}
		
		public override void Start()
		{
			base.Start();
			// The alpha is saved before any effect starts so that both restore paths can put it
			// back.
			parentAlpha = Parent.Alpha;
			if (!cancelled) {
				var magicEmitter = new MagicEmitter(duration.Divide(2), null, false) {
					Position = Renderer.EntityToWorld(Parent)
				};
				magicEmitter.Start();
				blinkEmitter = new BlinkEmitter(Parent, duration.Divide(2), false);
				blinkEmitter.Start();
				var magic = Resources.GetSound("sound_magic");
				if (magic != null)
					magic.Play();
			}
		}
		
		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);
			
			// The blinkedIn flag keeps the move and the blink-in to a single trigger, even though
			// the time check stays true on every later frame.
			if (time >= duration.Divide(2) && !blinkedIn) {
				blinkedIn = true;
				Parent.SetPosition(Destination, false, false);
				if (NewDirection != null)
					Parent.Direction = NewDirection.Value;
				blinkEmitter = new BlinkEmitter(Parent, duration.Divide(2), true);
				// The +0.5 offsets place the effect at the centre of the destination tile.
				blinkEmitter.Position = Renderer.PositionToWorld((Vector2D)new Vector2(Destination.X + 0.5f, Destination.Y + 0.5f), 0);
				// The overshoot past the halfway mark is carried over. If time is 0.24 s, the
				// emitter starts 0.015 s in.
				blinkEmitter.Elapsed = time - duration.Divide(2);
				blinkEmitter.OnFinish += BlinkInFinished;
				blinkEmitter.Start();
			}
		}
		
		void BlinkInFinished()
		{
			if (parentAlpha != null)
				Parent.Alpha = parentAlpha.Value;
		}
		
		public override void Finish()
		{
			base.Finish();
			if (parentAlpha != null)
				Parent.Alpha = parentAlpha.Value;
			// If the animation ends before the halfway trigger runs, the entity is still moved to
			// Destination, unless the animation was cancelled.
			if (!cancelled && !blinkedIn) {
				Parent.SetPosition(Destination, false, false);
			}
		}
	}
}
