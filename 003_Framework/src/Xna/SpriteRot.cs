using System;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna
{
	/// <summary>
	/// Provides a way of preserving rotated pixel-art sprites.
	/// </summary>
	public class SpriteRot : IDisposable
	{
		/// <summary>
		/// Sized to the texture times the scale factor, and recreated only when that size changes.
		/// </summary>
		Microsoft.Xna.Framework.Graphics.RenderTarget2D target;

		/// <summary>
		/// Two scalers alternate so that a pass never renders into the texture it is reading from.
		/// </summary>
		TBScale2x[] scale2x;
		SpriteBatch _spriteBatch;

		Effect rotEffect;

		public SpriteRot(GameMode mode, string effectName = null) : this(mode.Content, effectName) { }

		public SpriteRot(Game game, string effectName = null) : this(game.Content, effectName) { }

		SpriteRotQuality quality = SpriteRotQuality.Medium;
		public SpriteRot(ContentManager content, string effectName = null)
		{
			scale2x = new TBScale2x[2];
			scale2x[0] = new TBScale2x(content);
			scale2x[1] = new TBScale2x(content);

			if (effectName.IsNullOrEmpty())
				rotEffect = content.Exists<Effect>("shaders/spriterot")
                    ? content.LoadEffect("shaders/spriterot")
					: content.LoadEffect("spriterot");
			else
				rotEffect = content.LoadEffect(effectName);
		}
		
		public void DrawRotated(SourceTexture texture, Vector2 position, float rotation, Vector2 origin, Color color)
		{
			DrawRotated(texture, position, rotation, origin, color, SpriteEffects.None, 0f);
		}

		public void DrawRotated(SourceTexture texture, Vector2 position, float rotation, Vector2 origin, Color color, SpriteEffects spriteEffects, float z)
		{
			int scale;

			// Scale factor per quality: VeryLow 2, Low 4, Medium 8, High and any other value 16.
			switch (quality)
			{
				case SpriteRotQuality.VeryLow:
					scale = 2;
					break;

				case SpriteRotQuality.Low:
					scale = 4;
					break;

				case SpriteRotQuality.Medium:
					scale = 8;
					break;

				case SpriteRotQuality.High:
				default:
					scale = 16;
					break;
			}

			var size = new Point(texture.Width * scale, texture.Height * scale);

			CheckTarget(size.X, size.Y);
			
			SourceTexture scaled = null;

			int i = 0;

			// s doubles from 2 up to scale/2. Scale 8 runs two passes (s = 2, 4), scale 16 runs
			// three, and scale 2 runs none.
			for (int s = 2; s <= scale / 2; s *= 2)
			{
				if (scaled != null)
				{
					// Scale the previously scaled texture.
					scaled = new SourceTexture(scale2x[i].ScaleToTexture(scaled));
				}
				else
				{
					// Scale the original texture up to its first result.
					scaled = new SourceTexture(scale2x[i].ScaleToTexture(texture));
				}

				if (i == 0)
					i = 1;// to prevent re-rendering to the same texture we're trying to draw from
				else
					i = 0;
			}

			// Without any scaling pass, the original texture is used.

			if (scaled == null)
				scaled = texture;

			// Draw to scale.

			using (GraphicsDevice.ChangeState())
			{
				GraphicsDevice.SetRenderTarget(target);
				GraphicsDevice.Clear(Color.Transparent);

				// After the loop, i points at the scaler that did not produce the last pass, so
				// this draw reads from the other scaler's output.
				scale2x[i].DrawScaled(scaled, Vector2.Zero);
			}

			// The sample offset is 0.9 of a scale step in texture coordinates. For example, scale
			// 8 on a 256-wide target gives 7.2 / 256, about 0.028.
			var seekSize = new Vector2(
				(scale *.9f) / (float)target.Width * 1f,
				(scale *.9f) / (float)target.Height * 1f);

			// Rotated by the negative angle so the shader samples along the sprite's own axes.
			rotEffect.Parameters["SeekSize1"].SetValue(Vector2Extensions.Rotate(new Vector2(seekSize.X, 0), -rotation));
			rotEffect.Parameters["SeekSize2"].SetValue(Vector2Extensions.Rotate(new Vector2(0, seekSize.Y), -rotation));

			// A null sampler state falls back to PointClamp, which keeps pixel-art edges hard.
			if (TransformMatrix != null)
				spriteBatch.Begin(SpriteSortMode,
								  BlendState,
								  SamplerState ?? SamplerState.PointClamp,
								  DepthStencilState,
								  RasterizerState,
								  Effect,
								  TransformMatrix.Value);
			else
				spriteBatch.Begin(SpriteSortMode,
								  BlendState,
								  SamplerState ?? SamplerState.PointClamp,
								  DepthStencilState,
								  RasterizerState,
								  Effect);

			// Drawing at 1/scale with the origin multiplied by scale restores the original
			// on-screen size and pivot.
			spriteBatch.Draw(target, position, null, color, rotation, origin * scale, 1f / scale, spriteEffects, z);

			spriteBatch.End();
		}

		protected virtual void CheckTarget(int width, int height)
		{
            if (target != null && target.Width == width && target.Height == height)
				return;

			if (target != null && !target.IsDisposed)
				try { target.Dispose(); } catch { }

			// DiscardContents is acceptable because the target is cleared and redrawn on every
			// call.
			target = new RenderTarget2D(GraphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
		}

		/// <summary>
		/// Created on first use, because the device comes from the scalers.
		/// </summary>
		protected SpriteBatch spriteBatch
		{
			get
			{
				if (_spriteBatch != null)
					return _spriteBatch;

				_spriteBatch = new SpriteBatch(GraphicsDevice);

				return _spriteBatch;
			}
		}

		/// <summary>
		/// Disposes SpriteRot resources.
		/// </summary>
		public void Dispose()
		{
			// Only the batch and the target are created by this class, and only these two are
			// disposed here.
			if (_spriteBatch != null && !_spriteBatch.IsDisposed)
				try { _spriteBatch.Dispose(); } catch { }
			
			if (target != null && !target.IsDisposed)
				try { target.Dispose(); } catch { }
		}
		
		/// <summary>
		/// The GraphicsDevice that is used to render.
		/// </summary>
		public GraphicsDevice GraphicsDevice
		{
			get
			{
				// The device comes from the first scaler.
				return scale2x[0].GraphicsDevice;
			}
		}

		/// <summary>
		/// How well the rotated sprite is preserved.
		/// </summary>
		public SpriteRotQuality Quality
		{
			get
			{
				return quality;
			}
			set
			{
				quality = value;
			}
		}
		
		/// <summary>
        /// Gets or sets the sprite sort mode:  Deferred, BackToFront, FrontToBack, or Texture.
        /// </summary>
        // <returns> Returns Microsoft.Xna.Framework.Graphics.SpriteSortMode.</returns>
        public SpriteSortMode SpriteSortMode { get; set; }

        /// <summary>
        /// Gets or sets the blendstate, defining standard RGB and Alpha blends. If this is null, then when Begin is called it will be set to the AlphaBlend property which defaults to Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend.
        /// </summary>
        // <returns> Returns Microsoft.Xna.Framework.Graphics.BlendState.</returns>
        // <remarks> Uses a parameter SpriteBlendState which supersedes legacy params for SpriteBlendMode, SourceBlend, and DestinationBlend.</remarks>
        public BlendState BlendState { get; set; }
		
		/// <summary>
        /// Gets or sets the SamplerState, defining texture-sampler state. If this is null, Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp is used.
        /// </summary>
        // <remarks> The SamplerState class defines sampling and wrapping state; typically the sampler used for linear and mipmap filtering in a shader.</remarks>
        public SamplerState SamplerState { get; set; }
		
		/// <summary>
        /// Gets or sets the DepthStencilState, defining depth and stencil tests and operations. If this is null, then when Begin is called it will be set to the DepthStencilState property which defaults to Microsoft.Xna.Framework.Graphics.DepthStencilState.Default.
        /// </summary>
        // <returns> Returns Microsoft.Xna.Framework.Graphics.DepthStencilState.</returns>
        // <remarks> The DepthStencilState class defines depth and stencil state including depth bias and slope scale, fill mode, cull mode, and multisample antialiasing.</remarks>
        public DepthStencilState DepthStencilState { get; set; }

        /// <summary>
        /// Gets or sets the RasterizerState, defining rasterizer state.If this is null, then when Begin is called it will be set to the RasterizerState property which defaults to Microsoft.Xna.Framework.Graphics.RasterizerState.CullCounterClockwise.
        /// </summary>
        // <returns> Returns Microsoft.Xna.Framework.Graphics.RasterizerState.CullCounterClockwise.</returns>
        // <remarks> The RasterizerState class defines rasterizer state, such as mesh fill mode (wireframe or solid), culling mode (back, front or none), and depth bias.</remarks>
        public RasterizerState RasterizerState { get; set; }

        /// <summary>
        /// Gets or sets the Effect used to draw the rotated sprite. Defaults to the rotation shader loaded on construction.
        /// </summary>
        public Effect Effect
		{
			get
			{
				return rotEffect;
			}
			set
			{
				rotEffect = value;
			}
		}

        /// <summary>
        /// Gets or sets the Matrix to be used on this pass. Will be null if it is not set.
        /// </summary>
        // <returns> returns a value of type System.Nullable`1[[Microsoft.Xna.Framework.Matrix, Microsoft.Xna.Framework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=6d5c3888ef60e27d]].</returns>
        // <remarks>Value of type System.Nullable`1[[Microsoft.Xna.Framework.Matrix, Microsoft.Xna.Framework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=6d5c3888ef60e27d]].</remarks>
        public Matrix? TransformMatrix { get; set; }
	}
}
