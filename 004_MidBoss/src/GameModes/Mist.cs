using System;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.GameModes
{
	/// <summary>
	/// The drifting mist behind the title, death card and credits screens, with the title
	/// screen's logo dropping in on top of it.
	/// </summary>
	public class Mist
	{
		private static readonly Color Background = new Color(12, 8, 20);
		private static readonly Color Tint = new Color(90, 70, 130);

		private readonly IMidBossGameMode mode;
		private readonly Texture2D clouds;

		/// <param name="content">Content to load the cloud texture from.</param>
		/// <param name="mode">The game mode drawn on, for its size.</param>
		public Mist(ContentManagerEx content, IMidBossGameMode mode)
		{
			this.mode = mode;
			clouds = content.LoadTexture("textures/black_clouds").Texture;
		}

		/// <summary>
		/// Clears the screen to the mist, then draws the logo and title if given.
		/// </summary>
		/// <param name="batch">Sprite batch (not begun).</param>
		/// <param name="totalGameTime">Time, which moves the mist.</param>
		/// <param name="logo">Logo, drawn centered in the upper part of the screen.</param>
		/// <param name="title">Title, drawn under the logo.</param>
		/// <param name="logoY">How far the logo has dropped into place, 0 to 1.</param>
		public void Render(SpriteBatch batch, TimeSpan totalGameTime, SourceTexture logo = null, SourceTexture title = null, float logoY = 1f)
		{
			batch.GraphicsDevice.Clear(Background);
			int width = mode.Width, height = mode.Height;
			double seconds = totalGameTime.TotalSeconds;

			batch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.LinearWrap, null, null);
			DrawLayer(batch, width, height, seconds * 12, 0.9f, 0.35f);
			DrawLayer(batch, width, height, -seconds * 7, 1.4f, 0.25f);
			batch.End();

			if (logo == null && title == null)
			{
				return;
			}
			batch.Begin();
			int y = height / 8;
			if (logo != null)
			{
				int logoTop = (int)MathHelper.Lerp(-logo.Height, y, MathHelper.Clamp(logoY, 0f, 1f));
				batch.Draw(logo, new Vector2((width - logo.Width) / 2, logoTop), Color.White);
				y += logo.Height;
			}
			if (title != null)
			{
				batch.Draw(title, new Vector2((width - title.Width) / 2, y), Color.White * MathHelper.Clamp(logoY, 0f, 1f));
			}
			batch.End();
		}

		private void DrawLayer(SpriteBatch batch, int width, int height, double scroll, float scale, float opacity)
		{
			var source = new Rectangle((int)scroll, (int)(scroll * 0.3), (int)(width / scale), (int)(height / scale));
			batch.Draw(clouds, new Rectangle(0, 0, width, height), source, Tint * opacity);
		}
	}
}
