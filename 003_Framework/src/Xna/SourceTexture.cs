using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using Galsavel.Framework;

namespace Galsavel.Framework.Xna
{
	/// <summary>
	/// A version of Texture2D that allows specifying
	/// a source rectangle when drawing a texture with
	/// SpriteBatch.Draw. Allows for source rectangle
	/// that is out of range of the usual
	/// 0,0,Width,Height range.
	/// </summary>
	public class SourceTexture
	{
		Rectangle source;
		object parent;
		bool isRoot;
		#region Constructors

		public SourceTexture(GraphicsDevice graphicsDevice, int width, int height)
		{
			this.parent = new Texture2D(graphicsDevice, width, height);
			this.isRoot = true;
			this.source = new Rectangle(0, 0, width, height);
		}
		public SourceTexture(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format)
		{
			this.parent = new Texture2D(graphicsDevice, width, height, mipMap, format);
			this.isRoot = true;
			this.source = new Rectangle(0, 0, width, height);
		}

		/// <summary>
		/// Clone another SourceTexture, no Texture2D is cloned.
		/// </summary>
		/// <param name="cloneSource">The SourceTexture that the new instance will be based on.</param>
		public SourceTexture(SourceTexture cloneSource)
		{
			this.parent = cloneSource.parent;
			this.isRoot = cloneSource.isRoot;
			this.source = cloneSource.source;
		}

		/// <summary>
		/// Create a new SourceTexture based on another SourceTexture with a specified source rectangle. No Texture2D is cloned.
		/// </summary>
		/// <param name="texture">The SourceTexture for the new instance to be based on.</param>
		/// <param name="source">The source rectangle of the new SourceTexture.</param>
		public SourceTexture(SourceTexture texture, Rectangle source)
		{
			this.isRoot = false;
			this.parent = texture;
			if (source.IsEmpty)
				this.source = new Rectangle(0, 0, texture.Width, texture.Height);
			else
				this.source = source;
		}

		/// <summary>
		/// Create a new SourceTexture from a Texture2D. No Texture2D is cloned.
		/// </summary>
		/// <param name="texture">The Texture2D to base the new SourceTexture off of.</param>
		public SourceTexture(Texture2D texture)
			: this(texture, Rectangle.Empty)
		{
		}
		/// <summary>
		/// Create a SourceTexture from a Texture2D and specify the source rectangle to be used as a default. 
		/// No Texture2D is cloned.
		/// </summary>
		/// <param name="texture">The Texture2D to base the new SourceTexture off of.</param>
		/// <param name="source">The source rectangle of the new SourceTexture.</param>
		public SourceTexture(Texture2D texture, Rectangle source)
		{
			this.isRoot = true;
			this.parent = texture;
			if (source.IsEmpty)
				this.source = new Rectangle(0, 0, texture.Width, texture.Height);
			else
				this.source = source;
		}

		#endregion

		public Rectangle GetSource(Rectangle rect)
		{
			if (isRoot)
				return new Rectangle(rect.X + source.X, rect.Y + source.Y, rect.Width, rect.Height);
			else
				return ((SourceTexture)parent).GetSource(new Rectangle(rect.X + source.X, rect.Y + source.Y, rect.Width, rect.Height));
		}
		public Rectangle GetSource(bool recursive = true)
		{
			if (recursive)
				return GetSource(new Rectangle(0, 0, source.Width, source.Height));
			else
				return source;
		}
		public Rectangle GetSource(Rectangle? rect)
		{
			if (rect.HasValue)
				return GetSource(rect.Value);
			else
				return GetSource(true);
		}

		#region Draw Methods

		/// <summary>
		/// Submit a sprite for drawing in the current batch.
		/// </summary>
		/// <param name="batch">The SpriteBatch the sprite is submitted to.</param>
		/// <param name="x">The x-coordinate of the drawn sprite's top left corner on the screen.</param>
		/// <param name="y">The y-coordinate of the drawn sprite's top left corner on the screen.</param>
		public void Draw(SpriteBatch batch, float x, float y)
		{
			Draw(batch, new Vector2(x, y));
		}

		/// <summary>
		/// Submit a sprite for drawing in the current batch.
		/// </summary>
		/// <param name="batch">The SpriteBatch the sprite is submitted to.</param>
		/// <param name="x">The x-coordinate of the drawn sprite's top left corner on the screen.</param>
		/// <param name="y">The y-coordinate of the drawn sprite's top left corner on the screen.</param>
		/// <param name="color">The color channel modulation to use. Use white for full color with no tinting.</param>
		public void Draw(SpriteBatch batch, float x, float y, Color color)
		{
			Draw(batch, new Vector2(x, y), color);
		}

		/// <summary>
		/// Submit a sprite for drawing in the current batch.
		/// </summary>
		/// <param name="batch">The SpriteBatch the sprite is submitted to.</param>
		/// <param name="x">The x-coordinate of the drawn sprite's top left corner on the screen.</param>
		/// <param name="y">The y-coordinate of the drawn sprite's top left corner on the screen.</param>
		/// <param name="srcRect">The source rectangle to be used in addition to the SourceTextures source rectangle.</param>
		/// <param name="color">The color channel modulation to use. Use white for full color with no tinting.</param>
		public void Draw(SpriteBatch batch, float x, float y, Rectangle? srcRect, Color color)
		{
			Draw(batch, new Vector2(x, y), srcRect, color);
		}

		/// <summary>
		/// Submit a sprite for drawing in the current batch.
		/// </summary>
		/// <param name="batch">The SpriteBatch the sprite is submitted to.</param>
		/// <param name="destRect">The drawing bounds on screen.</param>
		public void Draw(SpriteBatch batch, Rectangle destRect)
		{
			batch.Draw(Texture, destRect, Source, Color.White);
		}

		/// <summary>
		/// Submit a sprite for drawing in the current batch.
		/// </summary>
		/// <param name="batch">The SpriteBatch the sprite is submitted to.</param>
		/// <param name="dest">The drawing location on screen.</param>
		public void Draw(SpriteBatch batch, Vector2 dest)
		{
			batch.Draw(Texture, dest, Source, Color.White);
		}

		/// <summary>
		/// Submit a sprite for drawing in the current batch.
		/// </summary>
		/// <param name="batch">The SpriteBatch the sprite is submitted to.</param>
		/// <param name="destRect">The drawing bounds on screen.</param>
		/// <param name="color">The color channel modulation to use. Use white for full color with no tinting.</param>
		public void Draw(SpriteBatch batch, Rectangle destRect, Color color)
		{
			batch.Draw(Texture, destRect, Source, color);
		}

		/// <summary>
		/// Submit a sprite for drawing in the current batch.
		/// </summary>
		/// <param name="batch">The SpriteBatch the sprite is submitted to.</param>
		/// <param name="destRect">The drawing bounds on screen.</param>
		/// <param name="srcRect">The source rectangle to be used in addition to the SourceTextures source rectangle.</param>
		/// <param name="color">The color channel modulation to use. Use white for full color with no tinting.</param>
		public void Draw(SpriteBatch batch, Rectangle destRect, Rectangle? srcRect, Color color)
		{
			srcRect = GetSource(srcRect);
			batch.Draw(Texture, destRect, srcRect, color);
		}

		/// <summary>
		/// Submit a sprite for drawing in the current batch. Specify transformation parameters.
		/// </summary>
		/// <param name="batch">The SpriteBatch the sprite is submitted to.</param>
		/// <param name="destRect">The drawing bounds on screen.</param>
		/// <param name="srcRect">The source rectangle to be used in addition to the SourceTextures source rectangle.</param>
		/// <param name="color">The color channel modulation to use. Use white for full color with no tinting.</param>
		/// <param name="rotation">Specifies the angle (in radians) to rotate the sprite about its center.</param>
		/// <param name="origin">The origin of the drawn sprite. Specify (0,0) to draw from the top-left corner.</param>
		/// <param name="effects">Modificators for drawing. Can be combined.</param>
		/// <param name="depth">The depth of a layer.</param>
		public void Draw(SpriteBatch batch, Rectangle destRect, Rectangle? srcRect, Color color, float rotation, Vector2 origin,
			SpriteEffects effects, float depth)
		{
			srcRect = GetSource(srcRect);
			batch.Draw(Texture, destRect, srcRect, color, rotation, origin, effects, depth);
		}

		/// <summary>
		/// Submit a sprite for drawing in the current batch.
		/// </summary>
		/// <param name="batch">The SpriteBatch the sprite is submitted to.</param>
		/// <param name="dest">The drawing location on screen.</param>
		/// <param name="color">The color channel modulation to use. Use white for full color with no tinting.</param>
		public void Draw(SpriteBatch batch, Vector2 dest, Color color)
		{
			batch.Draw(Texture, dest, Source, color);
		}

		/// <summary>
		/// Submit a sprite for drawing in the current batch.
		/// </summary>
		/// <param name="batch">The SpriteBatch the sprite is submitted to.</param>
		/// <param name="dest">The drawing location on screen.</param>
		/// <param name="srcRect">The source rectangle to be used in addition to the SourceTextures source rectangle.</param>
		/// <param name="color">The color channel modulation to use. Use white for full color with no tinting.</param>
		public void Draw(SpriteBatch batch, Vector2 dest, Rectangle? srcRect, Color color)
		{
			srcRect = GetSource(srcRect);
			batch.Draw(Texture, dest, srcRect, color);
		}

		/// <summary>
		/// Submit a sprite for drawing in the current batch. Specify transformation parameters.
		/// </summary>
		/// <param name="batch">The SpriteBatch the sprite is submitted to.</param>
		/// <param name="dest">The drawing location on screen.</param>
		/// <param name="srcRect">The source rectangle to be used in addition to the SourceTextures source rectangle.</param>
		/// <param name="color">The color channel modulation to use. Use white for full color with no tinting.</param>
		/// <param name="rotation">Specifies the angle (in radians) to rotate the sprite about its center.</param>
		/// <param name="origin">The origin of the drawn sprite. Specify (0,0) to draw from the top-left corner.</param>
		/// <param name="scale">Scaling factor. Use 1.0f for unscaled drawing.</param>
		/// <param name="effects">Modificators for drawing. Can be combined.</param>
		/// <param name="depth">The depth of a layer.</param>
		public void Draw(SpriteBatch batch, Vector2 dest, Rectangle? srcRect, Color color, float rotation,
			Vector2 origin, Vector2 scale, SpriteEffects effects, float depth)
		{
			srcRect = GetSource(srcRect);
			batch.Draw(Texture, dest, srcRect, color, rotation, origin, scale, effects, depth);
		}

		/// <summary>
		/// Submit a sprite for drawing in the current batch. Specify transformation parameters.
		/// </summary>
		/// <param name="batch">The SpriteBatch the sprite is submitted to.</param>
		/// <param name="dest">The drawing location on screen.</param>
		/// <param name="srcRect">The source rectangle to be used in addition to the SourceTextures source rectangle.</param>
		/// <param name="color">The color channel modulation to use. Use white for full color with no tinting.</param>
		/// <param name="rotation">Specifies the angle (in radians) to rotate the sprite about its center.</param>
		/// <param name="origin">The origin of the drawn sprite. Specify (0,0) to draw from the top-left corner.</param>
		/// <param name="scale">Scaling factor. Use 1.0f for unscaled drawing.</param>
		/// <param name="effects">Modificators for drawing. Can be combined.</param>
		/// <param name="depth">The depth of a layer.</param>
		public void Draw(SpriteBatch batch, Vector2 dest, Rectangle? srcRect, Color color, float rotation,
			Vector2 origin, float scale, SpriteEffects effects, float depth)
		{
			srcRect = GetSource(srcRect);
			batch.Draw(Texture, dest, srcRect, color, rotation, origin, scale, effects, depth);
		}

		#endregion

		public void GetData<T>(Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
		{
			Texture.GetData<T>(0, GetSource(rect), data, startIndex, elementCount);
		}

		protected void SetSource(Rectangle source)
		{
			this.source = source;
		}

		public void Dispose()
		{
			if (isRoot) {
				var tex = (Texture2D)parent;
				if (tex != null && !tex.IsDisposed)
					tex.Dispose();
				tex = null;
				return;
			}
			else {
				((SourceTexture)parent).Dispose();
			}
		}

		public override string ToString()
		{
			var result = GetType().Name;
			if (!string.IsNullOrEmpty(Name))
				result += ":" + Name;
			result = result + " " + source.ToString();
			if (isRoot)
				result += " (Parent: " + parent.GetType().Name + ")";
			return result;
		}

		public IntPtr ToCursorPtr(int width, int height)
		{
			return ToCursorPtr(new Rectangle(0, 0, width, height));
		}
		public IntPtr ToCursorPtr()
		{
			return ToCursorPtr(new Rectangle(0, 0, Width, Height));
		}
		IntPtr ToCursorPtr(Rectangle rect)
		{
			return Texture.ToCursorPtr(GetSource(rect));
		}

		public IntPtr ToBitmap(int width, int height)
		{
			return ToBitmap(new Rectangle(0, 0, width, height));
		}
		public IntPtr ToBitmap()
		{
			return ToBitmap(new Rectangle(0, 0, Width, Height));
		}
		IntPtr ToBitmap(Rectangle rect)
		{
			return Texture.ToBitmap(GetSource(rect));
		}

		public byte[] ToBytes()
		{
			return ToBytes(new Rectangle(0, 0, Width, Height));
		}
		public byte[] ToBytes(int width, int height)
		{
			return ToBytes(new Rectangle(0, 0, width, height));
		}
		public byte[] ToBytes(Rectangle rect)
		{
			return Texture.ToBytes(GetSource(rect));
		}

		public bool IsDisposed {
			get {
				var t = Texture;
				if (t == null || t.IsDisposed)
					return true;
				return false;
			}
		}

		public Rectangle Source {
			get {
				return GetSource(true);
			}
		}
		public string Name { get; set; }
		public object Parent { get { return parent; } }
		public Texture2D Texture {
			get {
				if (isRoot)
					return (Texture2D)parent;
				else
					return ((SourceTexture)parent).Texture;
			}
		}
		public int Width { get { return this.source.Width; } }
		public int Height { get { return this.source.Height; } }
		public Vector2 Size {
			get {
				return new Vector2(this.source.Width, this.source.Height);
			}
		}

	}
}
