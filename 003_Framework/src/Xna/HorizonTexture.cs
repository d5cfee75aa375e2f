using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// Holds one horizon layer. The constructor sets every field, and its defaults mean no vertical
    /// offset and no parallax movement. The fields stay public and can be changed afterwards.
    /// </summary>
    public class HorizonTexture
    {
        /// <summary>
        /// The texture we draw as horizon.
        /// </summary>
        public SourceTexture Texture;

        /// <summary>
        /// ZOrder of the texture.
        /// </summary>
        public float ZOrder;

        /// <summary>
        /// Parallax speed of the texture which moves with the Y coordinate of the mode7 instance.
        /// </summary>
        public float ParallaxSpeed;

        /// <summary>
        /// Vertical offset of the texture. Moves the horizon downward. 
        /// </summary> 
        public int VerticalOffset;

        /// <summary>
        /// Constructor of horizon texture
        /// </summary>
        /// <param name="texture">Texture</param>
        /// <param name="zOrder">ZOrder of the horizon</param>
        /// <param name="verticalOffset">Vertical offset to move the horizon downwards</param>
        /// <param name="parallaxSpeed">Parallax speed of the horizon, depends from the y coord of the mode7 camera</param>
        public HorizonTexture(SourceTexture texture, float zOrder, int verticalOffset = 0, float parallaxSpeed = 0f)
        {
            Texture = texture;
            ZOrder = zOrder;
            ParallaxSpeed = parallaxSpeed;
            VerticalOffset = verticalOffset;
        }
    }
}
