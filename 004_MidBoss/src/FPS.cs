using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss
{
	/// <summary>
	/// A game component that counts the frames drawn and draws the frame rate in the top left corner.
	/// It counts and draws only while enabled (Manager.ShowFps).
	/// </summary>
	public class FPS : DrawableGameComponent
	{
		private readonly SpriteFont font;
		private readonly TimeSpan interval;
		private readonly bool showUpdates;
		private readonly bool showMemory;
		private SpriteBatch batch;
		private TimeSpan elapsed;
		private int frames;
		private int updates;
		private string text = "";

		/// <param name="game">The game.</param>
		/// <param name="showUpdates">Also show the logic updates per second.</param>
		/// <param name="showMemory">Also show the managed memory in use.</param>
		/// <param name="interval">How often the shown rate is recomputed.</param>
		/// <param name="font">The font to draw with.</param>
		public FPS(Game game, bool showUpdates, bool showMemory, TimeSpan interval, SpriteFont font)
			: base(game)
		{
			this.showUpdates = showUpdates;
			this.showMemory = showMemory;
			this.interval = interval;
			this.font = font;
			DrawOrder = int.MaxValue;
		}

		public override void Update(GameTime gameTime)
		{
			updates++;
			elapsed += gameTime.ElapsedGameTime;
			if (elapsed >= interval)
			{
				double seconds = elapsed.TotalSeconds;
				text = "FPS: " + Math.Round(frames / seconds).ToString(System.Globalization.CultureInfo.InvariantCulture);
				if (showUpdates)
				{
					text += "  UPS: " + Math.Round(updates / seconds).ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
				if (showMemory)
				{
					text += "  MEM: " + (GC.GetTotalMemory(false) / (1024 * 1024)).ToString(System.Globalization.CultureInfo.InvariantCulture) + " MB";
				}
				elapsed = TimeSpan.Zero;
				frames = 0;
				updates = 0;
			}
			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			if (!Enabled)
			{
				return;
			}
			frames++;
			if (batch == null)
			{
				batch = new SpriteBatch(GraphicsDevice);
			}
			batch.Begin();
			batch.DrawString(font, text, new Vector2(6, 1), Color.Black);
			batch.DrawString(font, text, new Vector2(5, 0), Color.White);
			batch.End();
			base.Draw(gameTime);
		}

		protected override void OnEnabledChanged(object sender, EventArgs args)
		{
			elapsed = TimeSpan.Zero;
			frames = 0;
			updates = 0;
			text = "";
			base.OnEnabledChanged(sender, args);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && batch != null)
			{
				batch.Dispose();
				batch = null;
			}
			base.Dispose(disposing);
		}
	}
}
