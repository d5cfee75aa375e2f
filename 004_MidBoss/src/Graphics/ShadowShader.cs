/*
 * Wraps the shadow effect loaded from content and exposes its two named techniques, plus an
 * optional matrix that is written to the shader on the next parameter pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;

namespace MidBoss.Graphics
{
    public class ShadowShader : Effect2D, ITransformableEffect
    {
        public ShadowShader(ContentManager content, string effectName = null)
            : base(content.LoadEffect("shaders\\shadow"), true)
        {}

        protected override void SetParameters()
        {
            base.SetParameters();

            // The matrix is used only once: clearing it stops later passes from rewriting the
            // parameter until a caller sets a new one.
            if (Matrix != null)
            {
                matrixTransform.SetValue(Matrix.Value);
                Matrix = null;
            }
        }

        public EffectTechnique Default
        {
            get { return Techniques["Default"]; }
        }

        public EffectTechnique Buffered
        {
            get { return Techniques["Buffered"]; }
        }

        public Matrix? Matrix { get; set; }
    }
}
