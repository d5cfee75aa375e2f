/*
 * One animation frame: the rectangle to show and how long it stays.
 */
using System;
using Microsoft.Xna.Framework;

namespace MidBoss.Graphics.Sprites
{
	public struct Frame
	{
		public readonly TimeSpan Duration;
		public readonly Rectangle Rectangle;

		public Frame(TimeSpan duration, Rectangle rectangle)
		{
			this.Duration = duration;
			this.Rectangle = rectangle;
		}
	}
}
