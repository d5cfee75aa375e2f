/*
 * A source texture that animates by switching its source rectangle to the frame matching the
 * elapsed game time. InitAnim sums the frame durations into the loop length and shows the first
 * frame. Reset restarts the loop at the current game time. Reading Frame picks the frame for the
 * time since the start, wrapped over the loop. Clone rebuilds the animation from the same frames
 * with a random start offset, so copies play out of step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics.Sprites
{
	public class AnimatedTexture : SourceTexture, ICloneable
	{
		static MersenneTwister random = new MersenneTwister();

		List<Frame> frames;
		TimeSpan duration;
		TimeSpan startTime;
		TimeSpan lastTime;

		protected void InitAnim()
		{
			foreach (var frame in frames)
			{
				this.duration += frame.Duration;
			}
			// An empty frame list fails here, so at least one frame is required.
			SetSource(frames[0].Rectangle);
		}

		public AnimatedTexture(Texture2D texture, TimeSpan frameDelay, params Rectangle[] frames) : base(texture)
		{
			this.frames = frames.Select(r => new Frame(frameDelay, r)).ToList();
			InitAnim();
		}

		public AnimatedTexture(Texture2D texture, params Frame[] frames) : base(texture)
		{
			this.frames = frames.ToList();
			InitAnim();
		}

		public AnimatedTexture(Texture2D texture, IEnumerable<Frame> frames) : base(texture)
		{
			this.frames = frames.ToList();
			InitAnim();
		}

		public void Reset()
		{
			this.startTime = Timing.GameTime;
			this.lastTime = this.startTime;
			SetSource(frames[0].Rectangle);
		}

		public SourceTexture Frame
		{
			get
			{
				// If the elapsed time has not changed since the last read, the current source is
				// kept.
				if (Timing.GameTime - startTime == lastTime)
					return this;

				lastTime = Timing.GameTime - startTime;
				var timer = TimeSpan.FromTicks(Calc.Wrap((Timing.GameTime - startTime).Ticks, duration.Ticks));
				int currFrame = 0;

				// For three 100 ms frames, a wrapped time of 150 ms passes frame 0 and leaves 50
				// ms, so frame 1 is shown. Because the test is strict, exactly 100 ms still shows
				// frame 0.
				while (timer > frames[currFrame].Duration)
				{
					timer -= frames[currFrame].Duration;
					currFrame++;
				}

				SetSource(frames[currFrame].Rectangle);

				return this;
			}
		}

		public TimeSpan Duration
		{
			get
			{
				return duration;
			}
		}

		public AnimatedTexture Clone()
		{
			// The start offset lies between 0 and the loop length.
			return new AnimatedTexture(Texture, frames) {startTime = TimeSpan.FromSeconds(random.NextDouble() * duration.TotalSeconds)};
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
