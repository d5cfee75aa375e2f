/*
 * Provides three shared BlendState presets, built once in the static constructor. Only the color
 * source and destination factors are set, so alpha blending and the blend functions keep the
 * BlendState defaults.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna
{
    public static class BlendMode
    {
        static BlendState multiply;
        static BlendState screen;
        static BlendState overlay;

        static BlendMode()
        {
            // multiply
            multiply = new BlendState();
            // With the default add function, result = source × 0 + destination × source, the
            // product of both colors.
            multiply.ColorDestinationBlend = Blend.SourceColor;
            multiply.ColorSourceBlend = Blend.Zero;

            // screen
            screen = new BlendState();
            // result = source + destination × (1 − source).
            screen.ColorDestinationBlend = Blend.InverseSourceColor;
            screen.ColorSourceBlend = Blend.One;

            // overlay
            overlay = new BlendState();
            // result = source + destination × source.
            overlay.ColorDestinationBlend = Blend.SourceColor;
            overlay.ColorSourceBlend = Blend.One;
        }

        public static BlendState Multiply { get { return multiply; } }

        public static BlendState Screen { get { return screen; } }

        public static BlendState Overlay { get { return overlay; } }
    }
}
