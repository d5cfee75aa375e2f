/*
 * Shows a fading "Screenshot saved as" line near the top-left GUI margin. Each save restarts a
 * seven-second timer whose update callback sets the text opacity and whose end callback clears the
 * path. Draw renders nothing while the path is null.
 */
using System;
using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Time;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace MidBoss.GameModes
{
	public class ScreenshotNotifier
	{
		public ScreenshotNotifier(SpriteFont font)
		{
			this.font = font;
		}
		
		SpriteFont font;
		string screenshotPath;
		float screenshotOpacity;
		Duration screenshotDuration;
		
		public void Draw(SpriteBatch batch)
		{
			// A null path means no notice is pending, so Draw does nothing.
			if (screenshotPath != null)
			{
				batch.Begin();
				batch.DrawString(font, "Screenshot saved as " + screenshotPath,
				                 new Vector2(3 + Engine.GuiMargin, 3 + Engine.GuiMargin),
				                 Color.White * screenshotOpacity);
				batch.End();
			}
		}
		
		public void ScreenshotSaved(string file)
		{
			screenshotPath = file;
			screenshotOpacity = 1;
			// A previous timer that is still running is removed first, so only the new timer
			// updates the opacity and clears the path.
			if (screenshotDuration != null && !screenshotDuration.Ended)
				Timing.Remove(screenshotDuration, TimingType.Time);
			
			screenshotDuration = new Duration(
				TimeSpan.FromSeconds(7),
				null,
				null,
				(dur) => {
					// If Modifier runs from 0 to 1, opacity stays at 1 up to 0.67 and then falls.
					// At 0.83 it is 1 - 0.48 = 0.52, and at 1.0 it is 0.01.
					screenshotOpacity = 1 - ((dur.Modifier - 0.67f) * 3f).Clamp(0, 1);
				},
				(dur) => {
					screenshotPath = null;
				}
			);
			Timing.Add(screenshotDuration, TimingType.Time, true);
		}
	}
}
