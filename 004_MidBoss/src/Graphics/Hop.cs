/*
 * Models one arc of a hop: each update moves a clock and recomputes a height that rises from zero
 * to the maximum and back to zero over the duration.
 */
using System;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using MidBoss.Entities;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
	public class Hop
	{
		public Hop(double height, TimeSpan duration)
		{
			maxHeight = height;
			this.duration = duration;
		}

		public void Update(TimeSpan elapsed)
		{
			UpdateTime(time + elapsed);
		}

		public void UpdateTime(TimeSpan newTime)
		{
			time = newTime;
			// Half a sine wave: at time = duration / 2 the factor is sin(π/2) = 1, giving
			// maxHeight; once Done, height is held at 0.
			if (!Done)
				height = Math.Sin(time.Divide(duration) * Math.PI) * maxHeight;
			else
				height = 0;
		}

		private double maxHeight;
		private double height;
		private TimeSpan duration;
		private TimeSpan time;

		public double MaxHeight => maxHeight;
		public double Height => height;
		public TimeSpan Duration => duration;
		/// <summary>
		/// Setting Elapsed does not recompute Height; the next Update does.
		/// </summary>
		public TimeSpan Elapsed { get { return time; } set { time = value; } }
		public bool Done => time >= duration;
	}
}
