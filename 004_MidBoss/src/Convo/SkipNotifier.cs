/*
 * Shows an "Escape to skip cutscene" hint for ten seconds after each Notify call and fades it out
 * near the end. Notify resets the opacity and registers a timed Duration whose callback recomputes
 * the opacity. Draw renders the hint only while that Duration is running, and Stop removes it from
 * Timing early.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework;
using Galsavel.Framework.Time;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Convo
{
	public class SkipNotifier
	{
		private Font font;
		private float opacity;
		private Duration duration;

		public SkipNotifier(Font font)
		{
			this.font = font;
		}

		public void Draw(SpriteBatch batch)
		{
			if (this.duration != null && !this.duration.Ended)
			{
				GraphicsDevice device = batch.GraphicsDevice;
				Point pt = this.font.CalcDimensions("Escape to skip cutscene", this.font.DefaultSize);
				Vector2 vp = new Vector2(device.Viewport.Width, device.Viewport.Height);

				batch.Begin();
				// The text is centred horizontally and sits 90 pixels plus the GUI margin above
				// the bottom edge of the viewport.
				this.font.DrawString(batch, "Escape to skip cutscene", this.font.DefaultSize,
				new Vector2(
					(int)((vp.X - pt.X) / 2),
					vp.Y - 90 - Engine.GuiMargin - pt.Y
				), Color.White * this.opacity);
				batch.End();
			}
		}

		public void Stop()
		{
			if (this.duration != null && !this.duration.Ended)
				Timing.Remove(this.duration);
			this.duration = null;
		}

		public void Notify()
		{
			this.opacity = 1;
			Stop();
			this.duration = new Duration(TimeSpan.FromSeconds(10), null, null, dur =>
			{
				// Opacity stays 1 while Modifier is at or below 0.67. At 0.84 it is 1 − 0.51 =
				// 0.49, and from 1.0 on it clamps to 0.
				this.opacity = 1 - 
					Calc.Clamp((dur.Modifier - 0.67f) * 3, 0, 1);
			});
			Timing.Add(this.duration);
		}
	}
}
