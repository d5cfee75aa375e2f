using System;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBossClassic;
using TextureFontLib;

namespace MidBoss.MBClassic
{
    /// <summary>
    /// An image of the classic game: a texture and the opacity it is drawn with.
    /// </summary>
    public class MBCImage : IImage
    {
        protected Texture2D texture;

        public MBCImage(Texture2D texture)
        {
            this.texture = texture;
            Alpha = 1f;
        }

        public int Width { get { return texture.Width; } }
        public int Height { get { return texture.Height; } }
        public float Alpha { get; set; }

        /// <summary>
        /// The texture, with all that was drawn on it.
        /// </summary>
        public virtual Texture2D Texture { get { return texture; } }
    }

    /// <summary>
    /// An image the classic game draws on: a render target. Drawing is gathered in a sprite batch and
    /// put on the target when the texture is next used (blitted elsewhere, or cast to Texture2D to be shown).
    /// </summary>
    public class MBCSurface : MBCImage, ISurface, IDisposable
    {
        private GraphicsDevice device;
        private SpriteBatch batch;
        private Texture2D pixel;
        private bool drawing;
        private bool cleared;

        public MBCSurface(GraphicsDevice device, int width, int height)
            : base(new RenderTarget2D(device, width, height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents))
        {
            this.device = device;
            batch = new SpriteBatch(device);
        }

        private void BeginDraw()
        {
            if (!drawing)
                batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
            drawing = true;
        }

        public void Blit(IImage image, POINT position)
        {
            Blit(image, position, new RECT(0, 0, image.Width, image.Height));
        }

        public void Blit(IImage image, POINT position, RECT source)
        {
            Texture2D source2D = ((MBCImage)image).Texture;
            BeginDraw();
            batch.Draw(source2D, new Vector2(position.X, position.Y), new Rectangle(source.X, source.Y, source.Width, source.Height), Color.White * image.Alpha);
        }

        public void Fill(COLOR color, RECT? area = null)
        {
            RECT rect = area ?? new RECT(0, 0, Width, Height);
            if (pixel == null)
            {
                pixel = new Texture2D(device, 1, 1);
                pixel.SetData(new Color[] { Color.White });
            }
            BeginDraw();
            batch.Draw(pixel, new Rectangle(rect.X, rect.Y, rect.Width, rect.Height), new Color(color.R, color.G, color.B));
        }

        /// <summary>
        /// Draws text on the surface.
        /// </summary>
        public void Draw(SpriteString text)
        {
            BeginDraw();
            text.Draw(batch);
        }

        /// <summary>
        /// Puts what was drawn so far on the render target (cleared to transparent the first time).
        /// </summary>
        public void Flush()
        {
            if (!drawing)
                return;
            using (device.ChangeState())
            {
                device.SetRenderTarget((RenderTarget2D)texture);
                if (!cleared)
                    device.Clear(Color.Transparent);
                cleared = true;
                batch.End();
            }
            drawing = false;
        }

        public override Texture2D Texture
        {
            get
            {
                Flush();
                return texture;
            }
        }

        public static explicit operator Texture2D(MBCSurface surface)
        {
            return surface.Texture;
        }

        public void Dispose()
        {
            batch.Dispose();
            if (pixel != null)
                pixel.Dispose();
            texture.Dispose();
        }
    }

    /// <summary>
    /// The classic game's screen; MBClassicContainer fits it to its own area, so the scale the game asks for is not used.
    /// </summary>
    public class MBCDisplay : IDisplay, IDisposable
    {
        private GraphicsDevice device;

        public MBCDisplay(GraphicsDevice device)
        {
            this.device = device;
        }

        public MBCSurface Screen { get; private set; }

        ISurface IDisplay.Screen { get { return Screen; } }

        public void SetMode(int width, int height, int scale)
        {
            if (Screen != null && Screen.Width == width && Screen.Height == height)
                return;
            if (Screen != null)
                Screen.Dispose();
            Screen = new MBCSurface(device, width, height);
        }

        public void Dispose()
        {
            if (Screen != null)
                Screen.Dispose();
            Screen = null;
        }
    }
}
