using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// One layer drawn on the Mode7 stage. A lower or higher ZOrder decides which layers cover
    /// others, and the events let callers adjust device state around drawing it.
    /// </summary>
    public class Mode7Texture
    {
        /// <summary>
        /// Invoked before you draw the texture with Mode7
        /// </summary>
        public event M7TBeginRender OnBeginRender;

        /// <summary>
        /// Invoked after you draw the texture with Mode7
        /// </summary>
        public event M7TEndRender OnEndRender;

        /// <summary>
        /// Whether or not the texture repeats.
        /// </summary>
        public bool Repeats;

        /// <summary>
        /// ZOrder for drawing, in this case affects which textures are drawn under other textures. 
        /// </summary>
        public float ZOrder;

        /// <summary>
        /// The texture we draw to the stage.
        /// </summary>
        public SourceTexture Texture;

        /// <summary>
        /// Texture offset.
        /// </summary>
        public Vector2 Offset;

        /// <summary>
        /// Creates a new Mode7 stage texture without an offset.
        /// </summary>
        /// <param name="texture">The texture we draw to the stage.</param>
        /// <param name="zOrder">ZOrder of the texture.</param>
        /// <param name="repeats">Whether the texture wraps around its edges.</param>
        public Mode7Texture(SourceTexture texture, float zOrder, bool repeats = false)
        {
            Texture = texture;
            Repeats = repeats;
            ZOrder = zOrder;
            Offset = Vector2.Zero;
        }

        /// <summary>
        /// Creates a new Mode7 stage texture with an offset.
        /// </summary>
        /// <param name="texture">The texture we draw to the stage.</param>
        /// <param name="zOrder">ZOrder of the texture.</param>
        /// <param name="offset">Texture offset.</param>
        /// <param name="repeats">Whether the texture wraps around its edges.</param>
        public Mode7Texture(SourceTexture texture, float zOrder, Vector2 offset, bool repeats = false)
        {
            Texture = texture;
            Repeats = repeats;
            ZOrder = zOrder;
            Offset = offset;
        }

        /// <summary>
        /// Internal, so only this assembly raises the events. Handlers receive the device, the
        /// Mode7 instance and this texture.
        /// </summary>
        internal void _BeginRender(GraphicsDevice graphicsDevice, Mode7 mode7)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null reference.
            var onBegin = OnBeginRender;
            if (onBegin != null) onBegin(graphicsDevice, mode7, this);
        }

        internal void _EndRender(GraphicsDevice graphicsDevice, Mode7 mode7)
        {
            var onEnd = OnEndRender;
            if (onEnd != null) onEnd(graphicsDevice, mode7, this);
        }
    }
}
