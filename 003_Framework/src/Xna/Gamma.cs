/*
 * Applies a gamma shader while drawing a texture. The result goes either straight to the current
 * target, stretched over the viewport, or into a cached render target sized like the source. The
 * Factor setter only stores the value; SetGamma uploads it at the start of each draw call, and
 * only when it changed. The SpriteBatch is created on first use, and both it and the render target
 * are released in Dispose.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna
{
    public class Gamma : Effect2D
    {
        private SpriteBatch _spriteBatch;
        private float newGamma = 1f;
        /// <summary>
        /// Starts unequal to newGamma so the first SetGamma always uploads the value.
        /// </summary>
        private float gamma = -1f;
        /// <summary>
        /// Reused across CorrectToTexture calls and replaced only when the source size changes.
        /// </summary>
        private RenderTarget2D target;

        public Gamma(GameMode mode, string effectName = null)
            : this(mode.Content, effectName)
        {
        }

        public Gamma(Game game, string effectName = null)
            : this(game.Content, effectName)
        {
        }

        /// <summary>
        /// With no effect name given, "shaders/gamma" is used when it exists, otherwise "gamma" is
        /// loaded.
        /// </summary>
        public Gamma(ContentManager content, string effectName = null)
            : this
            (
                !effectName.IsNullOrEmpty() ? content.LoadEffect(effectName) :
                content.Exists<Effect>("shaders/gamma") ? content.LoadEffect("shaders/gamma") :
                content.LoadEffect("gamma")
            )
        {
        }

        public Gamma(Effect effect)
            : base(effect, setMatrixTransform: true)
        {
        }

        public void DrawCorrected(SourceTexture texture)
        {
            this.SetGamma();
            // Passing this as the SpriteBatch effect makes the batch apply it, which runs
            // Effect2D.OnApply for the projection.
            this.spriteBatch.Begin(SpriteSortMode.Immediate, this);
            // The source is stretched over the whole viewport whatever its own size.
            this.spriteBatch.Draw(texture, new Rectangle(0, 0, this.GraphicsDevice.Viewport.Width, this.GraphicsDevice.Viewport.Height), Color.White);
            this.spriteBatch.End();
        }

        public void DrawCorrected(Texture2D texture)
        {
            this.SetGamma();
            this.spriteBatch.Begin(SpriteSortMode.Immediate, this);
            this.spriteBatch.Draw(texture, new Rectangle(0, 0, this.GraphicsDevice.Viewport.Width, this.GraphicsDevice.Viewport.Height), Color.White);
            this.spriteBatch.End();
        }

        public Texture2D CorrectToTexture(SourceTexture texture)
        {
            this.SetGamma();
            // The target is sized to the source, so the copy is drawn 1:1.
            this.CheckTarget(texture.Width, texture.Height);

            using (this.GraphicsDevice.ChangeState())
            {
                this.GraphicsDevice.SetRenderTarget(this.target);
                this.spriteBatch.Begin(SpriteSortMode.Immediate, this);
                this.spriteBatch.Draw(texture, new Rectangle(0, 0, this.target.Width, this.target.Height), Color.White);
                this.spriteBatch.End();
            }

            // Returns the shared target: the next CorrectToTexture call overwrites it, and Texture
            // returns the same object.
            return this.target;
        }

        public Texture2D CorrectToTexture(Texture2D texture)
        {
            this.SetGamma();
            this.CheckTarget(texture.Width, texture.Height);

            using (this.GraphicsDevice.ChangeState())
            {
                this.GraphicsDevice.SetRenderTarget(this.target);
                this.spriteBatch.Begin(SpriteSortMode.Immediate, this);
                this.spriteBatch.Draw(texture, new Rectangle(0, 0, this.target.Width, this.target.Height), Color.White);
                this.spriteBatch.End();
            }

            return this.target;
        }

        protected virtual void SetGamma()
        {
            if (this.newGamma != this.gamma)
            {
                this.gamma = this.newGamma;
                this.Parameters["Gamma"].SetValue(this.gamma);
            }
        }

        protected virtual void CheckTarget(int width, int height)
        {
            // An existing target of the right size is kept; any other is disposed and replaced.
            if (this.target != null && this.target.Width == width && this.target.Height == height)
                return;

            if (this.target != null && !this.target.IsDisposed)
            {
                // Errors from disposing the old target are ignored, so a new one is still created.
                try
                {
                    this.target.Dispose();
                }
                catch
                {
                }
            }

            // PreserveContents keeps the target's pixels after the device switches to another
            // render target, so the returned texture still holds the corrected image.
            this.target = new RenderTarget2D(this.GraphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
        }

        protected override void Dispose(bool disposing)
        {
            // The base effect is released first, then the SpriteBatch and the target, each in its
            // own try so a failure in one is ignored.
            base.Dispose(disposing);

            if (this._spriteBatch != null && !this._spriteBatch.IsDisposed)
            {
                try
                {
                    this._spriteBatch.Dispose();
                }
                catch
                {
                }
            }

            if (this.target != null && !this.target.IsDisposed)
            {
                try
                {
                    this.target.Dispose();
                }
                catch
                {
                }
            }
        }

        protected SpriteBatch spriteBatch
        {
            get
            {
                // Created on first use and kept for every later draw.
                if (this._spriteBatch != null)
                    return this._spriteBatch;
                this._spriteBatch = new SpriteBatch(this.GraphicsDevice);
                return this._spriteBatch;
            }
        }

        public Texture2D Texture
        {
            get { return this.target; }
        }

        public float Factor
        {
            // A new value takes effect at the next draw call, when SetGamma compares it with the
            // uploaded one.
            get { return this.newGamma; }
            set { this.newGamma = value; }
        }
    }
}
