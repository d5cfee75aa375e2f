using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xml;

#if XNA5
namespace Galsavel.Framework.Xna
#else
namespace Galsavel.Framework.Xna
#endif
{
	/// <summary>
	/// Computes a Gaussian convolution kernel with a specified radius and amount, and
	/// uses this kernel to perform a Gaussian blur on a texture.
	/// </summary>
	public class GaussianBlur
	{
		Game game;
		Effect effect;
		int radius = 0;
		/// <summary>
		/// Radius of the Gaussian convolution kernel used during Gaussian blurring.
		/// </summary>
		public int Radius
		{
			get { return radius; }
		}

		float amount = 0;
		/// <summary>
		/// Amount of Gaussian blurring applied to the texture.
		/// </summary>
		public float Amount
		{
			get { return amount; }
		}

		float sigma = 0;
		/// <summary>
		/// Sigma of the Gaussian convolution kernel.
		/// </summary>
		public float Sigma
		{
			get { return sigma; }
		}

		float[] kernel = null;
		/// <summary>
		/// Values of the Gaussian convolution kernel.
		/// </summary>
		public float[] Kernel
		{
			get { return kernel; }
		}

		Vector2[] offsetsHoriz;
		/// <summary>
		/// X texture coordinate offsets of the convolution kernel.
		/// </summary>
		public Vector2[] TextureOffsetsX
		{
			get { return offsetsHoriz; }
		}

		Vector2[] offsetsVert;
		/// <summary>
		/// Y texture coordinate offsets of the convolution kernel.
		/// </summary>
		public Vector2[] TextureOffsetsY
		{
			get { return offsetsVert; }
		}

		public GaussianBlur()
		{ }

		public GaussianBlur(Microsoft.Xna.Framework.Game game, string blurEffectName = null)
		{
			this.game = game;
			if (blurEffectName.IsNullOrEmpty())
				try
				{
					effect = game.Content.LoadEffect("shaders\\GaussianBlur");
				}
				catch (Microsoft.Xna.Framework.Content.ContentLoadException)
				{
					effect = game.Content.LoadEffect("GaussianBlur");
				}
			else
				effect = game.Content.LoadEffect(blurEffectName);
		}

		/// <summary>
		/// Computes the Gaussian convolution kernel based on a radius parameter.  Also
		/// takes into account an amount parameter, so that blur intensity can be adjusted.
		/// </summary>
		/// <param name="blurRadius">The radius of the kernel to be computed.</param> 
		public void ComputeKernel(int blurRadius, float blurAmount)
		{
			radius = blurRadius;
			amount = blurAmount;

			// Compute Gaussian kernel
			kernel = null;

			// The full kernel is 2 * radius + 1
			kernel = new float[radius * 2 + 1];

			sigma = radius / amount;

			float twoSigmaSquare = 2.0f * sigma * sigma;
			float sigmaRoot = (float)Math.Sqrt(twoSigmaSquare * Math.PI);
			float total = 0.0f;
			float distance = 0.0f;
			int index = 0;
			for (int i = -radius; i <= radius; ++i)
			{
				distance = i * i;
				index = i + radius;
				kernel[index] = (float)Math.Exp(-distance / twoSigmaSquare) / sigmaRoot;
				total += kernel[index];
			}

			for (int i = 0; i < kernel.Length; ++i)
				kernel[i] /= total;
		}

		/// <summary>
		/// Computes texture-coordinate offsets necessary for separable Gaussian blur passes. Each
		/// offset is the distance to a convolution tap following a pattern of
		/// {-n, ..., -2, -1, 0, 1, 2, ..., n} where n = the radius of the kernel
		/// calculated for Gaussian blurring.
		/// </summary>
		public void ComputeOffsets(float textureWidth, float textureHeight)
		{
			offsetsHoriz = null;
			offsetsHoriz = new Vector2[radius * 2 + 1];

			offsetsVert = null;
			offsetsVert = new Vector2[radius * 2 + 1];

			int index = 0;
			float xOffset = 1.0f / textureWidth;
			float yOffset = 1.0f / textureHeight;

			for (int i = -radius; i <= radius; ++i)
			{
				index = i + radius;
				offsetsHoriz[index] = new Vector2(i * xOffset, 0.0f);
				offsetsVert[index] = new Vector2(0.0f, i * yOffset);
			}
		}

		/// <summary>
		/// Applies a Gaussian blur on a texture using the provided sprite batch (which is assumed to
		/// be "between" begin() and end() calls).  The two provided render targets are used in the
		/// process (one for drawing, one for reading), and the blurred texture is returned from
		/// this method.
		/// </summary>
		/// <param name="srcTexture">Source texture.</param>
		/// <param name="renderTarget1">Target for drawing and reading texture data.</param>
		/// <param name="renderTarget2">Target for drawing and reading texture data.</param>
		/// <param name="spriteBatch">Sprite bach used during processing.</param>
		/// <returns>The blurred texture.</returns>
		public Texture2D PerformGaussianBlur(Texture2D srcTexture,
			RenderTarget2D renderTarget1, RenderTarget2D renderTarget2,
			SpriteBatch spriteBatch)
		{
			if (effect == null)
				throw new InvalidOperationException("GaussianBlur.fx effect not loaded.");

			Texture2D ret = null;
			Rectangle fullRegion1 = new Rectangle(0, 0, renderTarget1.Width, renderTarget1.Height);
			Rectangle fullRegion2 = new Rectangle(0, 0, renderTarget2.Width, renderTarget2.Height);

			// Set a horizontal Gaussian blur effect
			game.GraphicsDevice.SetRenderTarget(renderTarget1);
			effect.CurrentTechnique = effect.Techniques["GaussianBlur"];
			effect.Parameters["weights"].SetValue(kernel);
			effect.Parameters["colorMapTexture"].SetValue(srcTexture);
			effect.Parameters["offsets"].SetValue(offsetsHoriz);
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
			spriteBatch.Draw(srcTexture, fullRegion1, Microsoft.Xna.Framework.Color.White);
			spriteBatch.End();

			// Set a vertical Gaussian blur effect
			game.GraphicsDevice.SetRenderTarget(renderTarget2);
			ret = renderTarget1;  // Change from the source to the 1st rendertarget
			effect.Parameters["colorMapTexture"].SetValue(ret);
			effect.Parameters["offsets"].SetValue(offsetsVert);
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
			spriteBatch.Draw(ret, fullRegion2, Microsoft.Xna.Framework.Color.White);
			spriteBatch.End();

			return renderTarget2;

		}
	}
}
