/*
 * Draws a texture at twice its size through a shader effect, either to the current target or into
 * a render target it owns and returns. Each draw path records the full texture size, begins a
 * lazily created SpriteBatch with this effect (or without it when NearestNeighbor is set),
 * stretches into a doubled rectangle and ends the batch, while SetParameters uploads texel offsets
 * only when that size has changed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Galsavel.Framework;

namespace Galsavel.Framework.Xna
{
	public class Scale2x : Effect2D
	{
		Vector2 pixelSize;
		SpriteBatch _spriteBatch;
		RenderTarget2D scaleTarget;
		/// <summary>
		/// Set before Begin in every draw path so SetParameters reads the current input's size.
		/// </summary>
		Point textureSize;

		public bool NearestNeighbor { get; set; }

		public Scale2x(GameMode mode, string effectName = null)
			: this(mode.Content, effectName)
		{
		}
		public Scale2x(Game game, string effectName = null)
			: this(game.Content, effectName)
		{
		}
		/// <summary>
		/// An explicit effect name wins; otherwise "shaders/scale2x" is loaded if it exists, else
		/// "scale2x".
		/// </summary>
		public Scale2x(ContentManager content, string effectName = null)
			: this(
			!StringExtensions.IsNullOrEmpty(effectName) ? content.LoadEffect(effectName) :
				content.Exists<Effect>("shaders/scale2x") ? content.LoadEffect("shaders/scale2x") :
				content.LoadEffect("scale2x"))
		{
		}
		public Scale2x(Effect effect)
			: base(effect, true)
		{
		}

		protected override void SetParameters()
		{
			base.SetParameters();
			// For example, a 320x240 texture gives (1/320, 1/240) and a half size of (1/640,
			// 1/480).
			Vector2 newSize = new Vector2(1f / textureSize.X, 1f / textureSize.Y);
			if (newSize != pixelSize) {
				pixelSize = newSize;
				Parameters["PixelSize"].SetValue(pixelSize);
				Parameters["HalfPixelSize"].SetValue(pixelSize / 2);
			}
		}
		void SetPixelSize(Texture2D texture)
		{
			this.textureSize = new Point(texture.Width, texture.Height);
		}

		public void DrawScaled(SourceTexture texture)
		{
			DrawScaled(texture, Vector2.Zero);
		}
		public void DrawScaled(Texture2D texture)
		{
			DrawScaled(texture, Vector2.Zero);
		}
		protected virtual void Begin()
		{
			// With NearestNeighbor set the effect is left out, so the texture is only stretched
			// with point sampling.
			if (!NearestNeighbor) {
				spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, this);
			}
			else
				spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
		}
		public void DrawScaled(SourceTexture texture, Vector2 position)
		{
			// The size comes from the full underlying texture, while the destination uses the
			// region's size: a 16x16 region of a 256x256 sheet gives PixelSize 1/256 and a 32x32
			// output.
			SetPixelSize(texture.Texture);

			Begin();
			spriteBatch.Draw(texture, new Rectangle(Calc.Round(position.X), Calc.Round(position.Y), texture.Width * 2, texture.Height * 2), Color.White);
			spriteBatch.End();
		}
		public void DrawScaled(Texture2D texture, Vector2 position)
		{
			SetPixelSize(texture);

			Begin();
			spriteBatch.Draw(texture, new Rectangle(Calc.Round(position.X), Calc.Round(position.Y), texture.Width * 2, texture.Height * 2), Color.White);
			spriteBatch.End();
		}

		public Texture2D ScaleToTexture(SourceTexture texture)
		{
			SetPixelSize(texture.Texture);
			CheckTarget(texture.Width * 2, texture.Height * 2);
			using (GraphicsDevice.ChangeState()) {
				GraphicsDevice.SetRenderTarget(scaleTarget);
				GraphicsDevice.Clear(Color.Transparent);
				Begin();
				spriteBatch.Draw(texture, new Rectangle(0, 0, scaleTarget.Width, scaleTarget.Height), Color.White);
				spriteBatch.End();
			}
			// The shared target is returned, not a copy; a later call with another size disposes
			// it, so callers must not keep or dispose it.
			return scaleTarget;
		}
		public Texture2D ScaleToTexture(Texture2D texture)
		{
			SetPixelSize(texture);
			CheckTarget(texture.Width * 2, texture.Height * 2);
			using (GraphicsDevice.ChangeState()) {
				GraphicsDevice.SetRenderTarget(scaleTarget);
				GraphicsDevice.Clear(Color.Transparent);
				Begin();
				spriteBatch.Draw(texture, new Rectangle(0, 0, scaleTarget.Width, scaleTarget.Height), Color.White);
				spriteBatch.End();
			}
			return scaleTarget;
		}

		protected virtual void CheckTarget(int width, int height)
		{
			// A matching size reuses the target; otherwise the old one is disposed, ignoring
			// failures, and replaced.
			if (scaleTarget != null && scaleTarget.Width == width && scaleTarget.Height == height)
				return;
			if (scaleTarget != null && !scaleTarget.IsDisposed) {
				try { scaleTarget.Dispose(); }
				catch {
				}
			}
			scaleTarget = new RenderTarget2D(GraphicsDevice, width, height);
		}

		public Texture2D ScaledTexture { get { return scaleTarget; } }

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
			if (scaleTarget != null && !scaleTarget.IsDisposed) {
				try { scaleTarget.Dispose(); }
				catch {
				}
			}
		}
	}
}
