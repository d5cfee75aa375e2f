using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace Galsavel.Framework.Xna.GUI.Widgets
{
	/// <summary>
	/// Represents a Widget that draws a texture.
	/// </summary>
	public class ImageWidget : Widget
	{
		Color color = Color.White;
		/// <summary>
		/// Gets/sets the color of the texture. Use Color.White for the original color of the texture. Other colors will change the texture's color.
		/// </summary>
		public Color Color
		{
			get
			{
				return color;
			}
			set
			{
				color = value;
			}
		}

		bool tiled = false;
		/// <summary>
		/// Gets/sets whether to tile texture within the WindowArea.
		/// </summary>
		public bool Tiled
		{
			get
			{
				return tiled;
			}
			set
			{
				tiled = value;
			}
		}

		/// <summary>
		/// Gets/sets the SourceTexture of this Texture2DWidget.
		/// </summary>
		protected SourceTexture texture;
		public SourceTexture Texture
		{
			get
			{
				return texture;
			}
			set
			{
				texture = value;
			}
		}

		public ImageWidget(SourceTexture texture, int x = 0, int y = 0)
			: this(texture, x, y, (texture != null ? texture.Width : 0), (texture != null ? texture.Height : 0))
		{
		}
		public ImageWidget(SourceTexture texture, int x, int y, int width, int height)
			: this(texture, new Rectangle(x, y, width, height))
		{
		}
		public ImageWidget(SourceTexture texture, Rectangle windowArea)
			: this("", texture, windowArea)
		{
		}

		public ImageWidget(string name, SourceTexture texture, int x, int y)
			: this(name, texture, x, y, (texture != null ? texture.Width : 0), (texture != null ? texture.Height : 0))
		{
		}
		public ImageWidget(string name, SourceTexture texture, int x, int y, int width, int height)
			: this(name, texture, new Rectangle(x, y, width, height))
		{
		}
		public ImageWidget(string name, SourceTexture texture, Rectangle windowArea)
			: base(name, windowArea, new Padding(0))
		{
			this.texture = texture;
		}

		/// <summary>
		/// Begins sprite batching.
		/// This method exists because WithAlpha.Draw() method calls Begin and End several times per frame.
		/// </summary>
		/// <param name="batch">The SpriteBatch to render to.</param>
		protected override void BeginRender(SpriteBatch batch)
		{
			if (!tiled)
			{
				base.BeginRender(batch);
				return;
			}

			batch.Begin(SpriteSortMode.Immediate, null, SamplerState.LinearWrap, null, null);
		}
		/// <summary>
		/// Draws this Texture2DWidget.
		/// </summary>
		/// <param name="batch">The SpriteBatch to render to.</param>
		/// <param name="x">The X component of the position to draw.</param>
		/// <param name="y">The Y component of the position to draw.</param>
		protected override void Render(SpriteBatch batch, int x, int y)
		{
			if (texture == null)
			{
				return;
			}

			if (!tiled)
			{
				batch.Draw(texture, new Rectangle(x, y, clientArea.Width, clientArea.Height), color * Opacity);
			}
			else
			{
				batch.Draw(texture, new Rectangle(x, y, clientArea.Width, clientArea.Height), new Rectangle(0, 0, clientArea.Width, clientArea.Height), color * Opacity);
			}
		}
	}
}
