/*
 * Converts between XNA colours and hue, saturation and lightness, with hue as a fraction of a full
 * turn.
 */
using System;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// Converts colours to and from hue, saturation and lightness, each from 0 to 1.
    /// </summary>
    public static class ColorHelper
    {
        public static Color HSLToColor(Vector3 hsl)
        {
            // Hue wraps, so 1.25 acts as 0.25.
            float h = hsl.X - (float)Math.Floor(hsl.X), s = hsl.Y, l = hsl.Z;
            // Zero saturation is a grey of the lightness.
            if (s <= 0)
            {
                return new Color(l, l, l);
            }
            // q and p are the top and bottom channel levels; each channel samples the hue a third
            // of a turn apart.
            float q = l < 0.5f ? l * (1 + s) : l + s - l * s;
            float p = 2 * l - q;
            return new Color(HueToChannel(p, q, h + 1f / 3), HueToChannel(p, q, h), HueToChannel(p, q, h - 1f / 3));
        }

        private static float HueToChannel(float p, float q, float t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            if (t < 1f / 6) return p + (q - p) * 6 * t;
            if (t < 0.5f) return q;
            if (t < 2f / 3) return p + (q - p) * (2f / 3 - t) * 6;
            return p;
        }

        /// <summary>
        /// Gives hue, saturation and lightness in X, Y and Z, and the alpha in W.
        /// </summary>
        public static Vector4 ColorToHSL(this Color color)
        {
            // Pure red gives lightness 0.5, saturation 1 and hue 0; HSLToColor turns that back
            // into red.
            float r = color.R / 255f, g = color.G / 255f, b = color.B / 255f;
            float max = Math.Max(r, Math.Max(g, b));
            float min = Math.Min(r, Math.Min(g, b));
            float l = (max + min) / 2;
            float h = 0, s = 0;
            float d = max - min;
            if (d > 0)
            {
                s = l > 0.5f ? d / (2 - max - min) : d / (max + min);
                // Hue is the sector of the largest channel, 0 to 6 before the division; the +6
                // keeps red hues from going negative.
                if (max == r)
                    h = (g - b) / d + (g < b ? 6 : 0);
                else if (max == g)
                    h = (b - r) / d + 2;
                else
                    h = (r - g) / d + 4;
                h /= 6;
            }
            return new Vector4(h, s, l, color.A / 255f);
        }
    }
}
