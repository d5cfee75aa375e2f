/*
 * Draws a solid rectangle over the widget's bounds by stretching a 1x1 white texture and tinting
 * it. The texture is static and made lazily on first access through frameTexture, so every frame
 * widget shares one instance. The drawn tint is the frame color scaled by both the widget opacity
 * and the separate frame opacity, so either one can fade the background on its own.
 */
namespace Galsavel.Framework.Xna.GUI.Widgets
{
    public class FrameWidget : Widget
    {
        /// <summary>
        /// Shared by all instances and built on first draw, so GuiManager.GraphicsDevice must exist
        /// by the time any frame renders.
        /// </summary>
        private static Microsoft.Xna.Framework.Graphics.Texture2D _frameTexture;

        private Microsoft.Xna.Framework.Color color;
        /// <summary>
        /// Separate from the widget's Opacity and exposed as BackgroundOpacity; at 0 or below
        /// nothing is drawn.
        /// </summary>
        protected float frameOpacity;

        /// <summary>
        /// Passes an empty name to the named constructor.
        /// </summary>
        public FrameWidget(
            Microsoft.Xna.Framework.Color color,
            int x,
            int y,
            int width,
            int height,
            float opacity = 0.66f)
            : this("", color, x, y, width, height, opacity)
        {
        }

        public FrameWidget(
            string name,
            Microsoft.Xna.Framework.Color color,
            int x,
            int y,
            int width,
            int height,
            float opacity = 0.66f)
            : base(name, x, y, width, height)
        {
            this.color = color;
            this.frameOpacity = opacity;

            this.EnforceClipping = true;
        }

        protected override void Render(Microsoft.Xna.Framework.Graphics.SpriteBatch batch, int x, int y)
        {
            if ((this.frameOpacity <= 0) || (this.Opacity <= 0)) // Don't bother rendering things that are invisible.
            {
                return;
            }

            // Multiplying a Color scales all four channels, alpha included; for example, opacity 1
            // and frame opacity 0.66 draw the color at 66% strength and transparency.
            batch.Draw(this.frameTexture, new Microsoft.Xna.Framework.Rectangle(x, y, this.Width, this.Height), this.color * this.Opacity * this.frameOpacity);            
        }

        private void CreateTexture()
        {
            _frameTexture = new Microsoft.Xna.Framework.Graphics.Texture2D(GuiManager.GraphicsDevice, 1, 1);
            _frameTexture.SetData(new[] { Microsoft.Xna.Framework.Color.White });
        }

        #region Accessors

        public Microsoft.Xna.Framework.Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        protected Microsoft.Xna.Framework.Graphics.Texture2D frameTexture
        {
            get
            {
                if (_frameTexture == null)
                {
                    this.CreateTexture();
                }

                return _frameTexture;
            }
        }

        public float BackgroundOpacity
        {
            get { return this.frameOpacity; }
            set { this.frameOpacity = value; }
        }

        #endregion Accessors
    }
}
