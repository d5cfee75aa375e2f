/*
 * Draws an animated plasma glow around a shape with the stencil buffer. The shape is first written
 * as stencil value 1. A rectangle grown by the glow size is then drawn with the plasma shader only
 * where the stencil is still 0, so the halo leaves the shape uncovered. All state is static and
 * shared, so Initialize must run before either Draw, and each draw clears the stencil before and
 * after use.
 */
using Galsavel.Framework;
using static Galsavel.Framework.Xna.Timing;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Microsoft.Xna.Framework.Content;

namespace MidBoss.Graphics
{
    public static class Plasma
    {
        public static Effect2D Shader;
        public static Texture2D Texture;
        public static Texture2D Ramp;
        public static SpriteBatch Batch;
        public static AlphaTestEffect AlphaTest;

        public static void Initialize(ContentManager content)
        {
            Shader = content.LoadEffect2D("shaders/plasma");
            Texture = content.LoadTexture("textures/plasma").Texture;
            Ramp = content.LoadTexture("textures/plasmaramp").Texture;

            Batch = new SpriteBatch(content.GetGraphicsDevice());

            // GreaterEqual keeps texels whose alpha is at least ReferenceAlpha, so only those
            // write the stencil in the textured Draw.
            AlphaTest = new AlphaTestEffect(content.GetGraphicsDevice())
            {
                AlphaFunction = CompareFunction.GreaterEqual,
                VertexColorEnabled = true
            };
        }

        public static void Draw(Rectangle rect, float opacity)
        {
            Batch.GraphicsDevice.Clear(ClearOptions.Stencil, Color.Transparent, 0, 0);

            Batch.Begin(SpriteSortMode.Immediate, null, null, StencilWrite, null);
            // Zero alpha adds no colour; the quad only marks the whole rectangle in the stencil.
            Batch.Draw(Texture, rect, Color.White * 0);
            Batch.End();

            int size = 24;

            rect.Inflate(size, size);
            DrawPlasma(rect, opacity, size);
        }


        public static void Draw(SourceTexture texture, Rectangle rect, Color textureColor, float opacity, int glowSize = 24, float testAlpha = 1)
        {
            Batch.GraphicsDevice.Clear(ClearOptions.Stencil, Color.Transparent, 0, 0);

            // The default testAlpha of 1 gives 255, so only fully opaque texels shape the mask.
            AlphaTest.ReferenceAlpha = Calc.Round(testAlpha * 255);
            // A custom effect replaces SpriteBatch's own transform, so this projection maps
            // viewport pixel coordinates to the screen the way the default does.
            AlphaTest.Projection = Matrix.CreateOrthographicOffCenter(0, Batch.GraphicsDevice.Viewport.Width, Batch.GraphicsDevice.Viewport.Height, 0, 0, 1);

            Batch.Begin(SpriteSortMode.Immediate, null, null, StencilWrite, null, AlphaTest);
            Batch.Draw(texture, rect, textureColor);
            Batch.End();

            rect.Inflate(glowSize, glowSize);
            DrawPlasma(rect, opacity, glowSize);
        }

        static void DrawPlasma(Rectangle rect, float opacity, int size)
        {
            // Real time is used, so the plasma keeps moving regardless of game pauses, at three
            // times its rate.
            Shader.Parameters["Time"].SetValue((float)RealTime.TotalSeconds * 3);
            Shader.Parameters["FalloffPow"].SetValue(2.5f);
            Shader.Parameters["AlphaPow"].SetValue(1.0f);
            // Scaling UVs by rect size over texture size tiles the texture through LinearWrap
            // instead of stretching it: a 112-pixel-wide rect over a 64-pixel texture gives 1.75.
            Shader.Parameters["UvScale"].SetValue(new Vector2((float)rect.Width / Texture.Width, (float)rect.Height / Texture.Height));
            // Glow width as a fraction of the inflated rect, for example 24 / 112 ≈ 0.21.
            Shader.Parameters["Dist"].SetValue(new Vector2((float)size / rect.Width, (float)size / rect.Height));

            // The ramp goes in sampler slot 1 because slot 0 holds the texture the batch draws.
            Batch.GraphicsDevice.Textures[1] = Ramp;

            Batch.Begin(SpriteSortMode.Immediate, BlendState.Additive, SamplerState.LinearWrap, StencilMask, null, Shader);
            Batch.Draw(Texture, rect, new Rectangle(0, 0, Texture.Width, Texture.Height), Color.White * opacity);
            Batch.End();

            // Clearing afterwards keeps this mask from clipping later draws.
            Batch.GraphicsDevice.Clear(ClearOptions.Stencil, Color.Transparent, 0, 0);
        }

        public static readonly DepthStencilState StencilWrite = new DepthStencilState()
        {
            StencilEnable = true,
            StencilFunction = CompareFunction.Always,
            StencilPass = StencilOperation.Replace,
            ReferenceStencil = 1,
            DepthBufferEnable = false,
        };

        /// <summary>
        /// Greater passes where the reference 1 exceeds the stored value, so the glow appears only
        /// where nothing wrote the stencil.
        /// </summary>
        public static readonly DepthStencilState StencilMask = new DepthStencilState()
        {
            StencilEnable = true,
            StencilFunction = CompareFunction.Greater,
            StencilPass = StencilOperation.Keep,
            ReferenceStencil = 1,
            DepthBufferEnable = false
        };
    }
}
