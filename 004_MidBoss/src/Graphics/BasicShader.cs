using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
    public class BasicShader : PaletteEffect, ITransformableEffect
    {
        public Matrix? Matrix { get; set; } //A matrix that gets set each frame and nullified afterwards

        public BasicShader(ContentManager content, string effectName = null) 
            : base(Engine.Palette, content.LoadEffect("shaders\\basic"))
        {
        }

        protected override void SetParameters()
        {
            base.SetParameters();

            //We have to update the matrix because of our lighting effect hacks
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

        public EffectTechnique Palettized
        {
            get { return Techniques["Palettized"]; }
        }
    }
}
