/*
 * Base for 2D effects. It finds the effect's "MatrixTransform" parameter and, on each apply, keeps
 * it set to a pixel-space projection for the current viewport. It then calls the SetParameters
 * hook so subclasses can upload their own values before the pass is applied.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna
{
    public class Effect2D : Effect
    {
        private bool setMatrixTransform;
        protected EffectParameter matrixTransform;
        private int scale = 1;
        /// <summary>
        /// -1 forces the projection to be built on the first apply.
        /// </summary>
        private int screenHeight = -1;
        private int screenWidth = -1;

        public Effect2D(Effect baseEffect, bool setMatrixTransform = true)
            : base(baseEffect)
        {
            this.setMatrixTransform = setMatrixTransform;

            // If no parameter is named MatrixTransform, matrixTransform stays null and OnApply
            // skips the projection.
            foreach (EffectParameter param in this.Parameters)
            {
                if (param.Name == "MatrixTransform")
                {
                    this.matrixTransform = param;
                }
            }
        }

        protected virtual void SetParameters()
        {
        }

        protected override void OnApply()
        {
            if (this.setMatrixTransform && this.matrixTransform != null)
            {
                int width = this.GraphicsDevice.Viewport.Width;
                int height = this.GraphicsDevice.Viewport.Height;

                if (this.screenWidth != width || this.screenHeight != height)
                {
                    this.screenWidth  = width;
                    this.screenHeight = height;

                    // Maps (0, 0) to the top-left and (width × scale, height × scale) to the
                    // bottom-right, with y growing downward; with an 800×600 viewport and scale 2,
                    // the point (1600, 1200) lands on the bottom-right corner.
                    Matrix projection = Matrix.CreateOrthographicOffCenter(0, this.screenWidth * this.scale, this.screenHeight * this.scale, 0, 0, 1);
                    Matrix transform = Matrix.CreateTranslation(0, 0, 0);
                    this.matrixTransform.SetValue(transform * projection);
                }
            }

            // Runs after the matrix so that subclass parameters are set before base.OnApply
            // applies the pass.
            this.SetParameters();

            base.OnApply();
        }

        public int Scale
        {
            get { return this.scale; }
            // Resetting screenWidth makes the next apply rebuild the projection with the new
            // scale.
            set { this.scale = value; this.screenWidth = -1; }
        }
    }
}
