/*
 * Runs a texture through a sketch shader effect, either stretched over the whole viewport or into
 * a render target of the input's own size that it owns and returns. Both paths upload the input's
 * texel size, begin a lazily created SpriteBatch with this effect, draw and end the batch, and the
 * target is reused while the size stays the same.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Galsavel.Framework;

namespace Galsavel.Framework.Xna
{
	public class Sketch : Effect2D
	{
		/// <summary>
		/// Last uploaded texel size, so PixelSize is only written to the effect when the input size
		/// changes.
		/// </summary>
		Vector2 pixelSize;
		SpriteBatch _spriteBatch;
		RenderTarget2D sketchTarget;

		public Sketch(GameMode mode, string effectName = null)
			: this(mode.Content, effectName)
		{
		}
		public Sketch(Game game, string effectName = null)
			: this(game.Content, effectName)
		{
		}
		/// <summary>
		/// An explicit effect name wins; otherwise "shaders/sketch" is loaded if it exists, else
		/// "sketch".
		/// </summary>
		public Sketch(ContentManager content, string effectName = null)
			: this(
			!StringExtensions.IsNullOrEmpty(effectName) ? content.LoadEffect(effectName) :
				content.Exists<Effect>("shaders/sketch") ? content.LoadEffect("shaders/sketch") :
				content.LoadEffect("sketch"))
		{
		}
		public Sketch(Effect effect)
			: base(effect, true)
		{
		}

		protected virtual void SetPixelSize(int width, int height)
		{
			// For example, a 640x480 input gives (1/640, 1/480).
			Vector2 newSize = new Vector2(1f / width, 1f / height);
			if (newSize != pixelSize) {
				pixelSize = newSize;
				Parameters["PixelSize"].SetValue(pixelSize);
			}
		}

		public void DrawSketched(SourceTexture texture)
		{
			// For a SourceTexture this is the region's size, not the underlying texture's, and the
			// destination is the full viewport whatever the input size.
			SetPixelSize(texture.Width, texture.Height);
			spriteBatch.Begin(SpriteSortMode.Immediate, this);
			spriteBatch.Draw(texture, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height),
				Color.White);
			spriteBatch.End();
		}
		public void DrawSketched(Texture2D texture)
		{
			SetPixelSize(texture.Width, texture.Height);
			spriteBatch.Begin(SpriteSortMode.Immediate, this);
			spriteBatch.Draw(texture, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height),
				Color.White);
			spriteBatch.End();
		}

		public Texture2D SketchToTexture(SourceTexture texture)
		{
			SetPixelSize(texture.Width, texture.Height);
			CheckTarget(texture.Width, texture.Height);
			// Unlike Scale2x the target isn't cleared first; the draw covers the target's full
			// rectangle.
			using (GraphicsDevice.ChangeState()) {
				GraphicsDevice.SetRenderTarget(sketchTarget);
				spriteBatch.Begin(SpriteSortMode.Immediate, this);
				spriteBatch.Draw(texture, new Rectangle(0, 0, sketchTarget.Width, sketchTarget.Height), Color.White);
				spriteBatch.End();
			}
			// The shared target is returned; a later call with another size disposes it, so
			// callers must not keep or dispose it.
			return sketchTarget;
		}
		public Texture2D SketchToTexture(Texture2D texture)
		{
			SetPixelSize(texture.Width, texture.Height);
			CheckTarget(texture.Width, texture.Height);
			using (GraphicsDevice.ChangeState()) {
				GraphicsDevice.SetRenderTarget(sketchTarget);
				spriteBatch.Begin(SpriteSortMode.Immediate, this);
				spriteBatch.Draw(texture, new Rectangle(0, 0, sketchTarget.Width, sketchTarget.Height), Color.White);
				spriteBatch.End();
			}
			return sketchTarget;
		}

		protected virtual void CheckTarget(int width, int height)
		{
			if (sketchTarget != null && sketchTarget.Width == width && sketchTarget.Height == height)
				return;
			if (sketchTarget != null && !sketchTarget.IsDisposed) {
				try { sketchTarget.Dispose(); }
				catch {
				}
			}
			// Created with PreserveContents so its pixels survive being switched away from as a
			// render target.
			sketchTarget = new RenderTarget2D(GraphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
		}

		public Texture2D SketchTexture { get { return sketchTarget; } }

		protected SpriteBatch spriteBatch {
			get {
				if (_spriteBatch != null)
					return _spriteBatch;
				_spriteBatch = new SpriteBatch(GraphicsDevice);
				return _spriteBatch;
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (_spriteBatch != null && !_spriteBatch.IsDisposed) {
				try { _spriteBatch.Dispose(); }
				catch {
				}
			}
			if (sketchTarget != null && !sketchTarget.IsDisposed) {
				try { sketchTarget.Dispose(); }
				catch {
				}
			}
		}
	}
}
