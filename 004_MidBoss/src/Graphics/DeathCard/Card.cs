using System;
using System.IO;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace MidBoss.Graphics.DeathCard
{
	/// <summary>
	/// Death cards: draws a card from the snapshot of the game's last moment, the run's facts and a
	/// theme, and hides the run's data (deflated XML) in the card's pixels so the PNG carries it.
	/// </summary>
	public static class Card
	{
		private static GraphicsDevice device;
		private static SpriteFont font;
		private static SpriteBatch batch;

		/// <summary>The default theme's textures, used where a theme lacks one.</summary>
		public static Texture2D TexCardBase { get; private set; }
		public static Texture2D TexCardBorderColor { get; private set; }
		public static Texture2D TexCardBorderOverlay { get; private set; }
		public static Texture2D TexCardBorderTop { get; private set; }

		public static void Init(ContentManagerEx content)
		{
			device = content.GetGraphicsDevice();
			batch = new SpriteBatch(device);
			font = content.Load<SpriteFont>("screenshotfont");
			TexCardBase = content.Load<Texture2D>("textures/card_base");
			TexCardBorderColor = content.Load<Texture2D>("textures/card_border_color");
			TexCardBorderOverlay = content.Load<Texture2D>("textures/card_border_overlay");
			TexCardBorderTop = content.Load<Texture2D>("textures/card_border_top");
		}

		public static void Exit()
		{
			if (batch != null)
			{
				batch.Dispose();
				batch = null;
			}
		}

		#region Drawing

		/// <summary>
		/// Draws a card and returns it as PNG bytes: the theme's border tinted with the card color, the
		/// snapshot in the upper window, then the name, floor, turns and the three lines and cause of death.
		/// </summary>
		public static byte[] Generate(Texture2D snapshot, DeathCardInfo info, CardTheme theme)
		{
			Texture2D baseTexture = theme.Base ?? TexCardBase;
			int width = baseTexture.Width, height = baseTexture.Height;
			using (var target = new RenderTarget2D(device, width, height, false, SurfaceFormat.Color, DepthFormat.None))
			{
				var oldTargets = device.GetRenderTargets();
				device.SetRenderTarget(target);
				device.Clear(XnaColor.Transparent);
				var full = new Rectangle(0, 0, width, height);
				batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
				batch.Draw(theme.Background ?? TexCardBorderColor, full, info.Color);
				batch.Draw(baseTexture, full, XnaColor.White);
				if (snapshot != null)
				{
					var window = new Rectangle(width / 10, height / 10, width * 8 / 10, height * 9 / 20);
					batch.Draw(snapshot, window, CropToAspect(snapshot, window), XnaColor.White);
				}
				batch.Draw(theme.Overlay ?? TexCardBorderOverlay, full, XnaColor.White);
				batch.Draw(theme.Top ?? TexCardBorderTop, full, XnaColor.White);

				float y = height * 0.57f;
				y = DrawCentered(info.Name, width, y, 1.2f);
				y = DrawCentered("Floor " + info.Floor.ToStringInvariant() + " - " + info.TurnsSurvived.ToStringInvariant() + " turns", width, y, 0.9f);
				y = DrawCentered(info.Line0, width, y, 0.9f);
				y = DrawCentered(info.Line1, width, y, 0.9f);
				y = DrawCentered(info.Line2, width, y, 0.9f);
				DrawCentered(info.LongLine, width, y, 0.8f);
				batch.End();
				device.SetRenderTargets(oldTargets);

				using (var stream = new MemoryStream())
				{
					target.SaveAsPng(stream, width, height);
					return stream.ToArray();
				}
			}
		}

		private static Rectangle CropToAspect(Texture2D texture, Rectangle window)
		{
			double aspect = window.Width / (double)window.Height;
			int w = texture.Width, h = texture.Height;
			if (w / (double)h > aspect)
			{
				w = (int)Math.Round(h * aspect);
			}
			else
			{
				h = (int)Math.Round(w / aspect);
			}
			return new Rectangle((texture.Width - w) / 2, (texture.Height - h) / 2, w, h);
		}

		/// <summary>
		/// Draws a line centered, shrunk to fit the card, and returns the y below it.
		/// </summary>
		private static float DrawCentered(string text, int width, float y, float scale)
		{
			if (text.IsNullOrEmpty())
			{
				return y;
			}
			Vector2 size = font.MeasureString(text) * scale;
			float maxWidth = width * 0.84f;
			if (size.X > maxWidth)
			{
				scale *= maxWidth / size.X;
				size *= maxWidth / size.X;
			}
			batch.DrawString(font, text, new Vector2((width - size.X) / 2, y), XnaColor.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
			return y + size.Y + 2;
		}

		#endregion

		#region Encoded data

		/// <summary>
		/// Hides the data in a copy of the card's pixels and writes the card as PNG to the stream.
		/// </summary>
		public static void EncodeAndSave(SourceTexture card, Stream stream, byte[] data)
		{
			using (var copy = new Texture2D(device ?? card.Texture.GraphicsDevice, card.Width, card.Height, false, SurfaceFormat.Color))
			{
				var pixels = new XnaColor[card.Width * card.Height];
				card.GetData<XnaColor>(null, pixels, 0, pixels.Length);
				copy.SetData(pixels);
				using (var bitmap = new EncoderBitmapData(new SourceTexture(copy)))
				{
					PNGBinEncoder.Encoder.Encode(bitmap, data);
				}
				copy.SaveAsPng(stream, copy.Width, copy.Height);
			}
		}

		/// <summary>
		/// Hides the data in the card and writes it as a PNG file.
		/// </summary>
		public static void EncodeAndSave(SourceTexture card, string path, byte[] data)
		{
			using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				EncodeAndSave(card, stream, data);
			}
		}

		/// <summary>
		/// Reads the data hidden in a card; throws InvalidDataException when it holds none.
		/// </summary>
		public static byte[] ReadEncodedData(SourceTexture card)
		{
			using (var bitmap = new EncoderBitmapData(card))
			{
				byte[] data = PNGBinEncoder.Encoder.Decode(bitmap);
				if (data == null)
				{
					throw new InvalidDataException("The image is not a death card: it carries no data.");
				}
				return data;
			}
		}

		/// <summary>
		/// Loads a PNG as it is stored: no change to the color of transparent pixels, which would
		/// destroy the data hidden in them.
		/// </summary>
		public static Texture2D LoadPngWithoutShenanigens(Stream stream)
		{
			return Texture2D.FromStream(device, stream, null);
		}

		/// <summary>
		/// Loads a card image file.
		/// </summary>
		public static SourceTexture LoadCardTexture(string path)
		{
			using (var stream = File.OpenRead(path))
			{
				return new SourceTexture(LoadPngWithoutShenanigens(stream));
			}
		}

		#endregion
	}
}
