/*
 * Holds an integer rectangle as position and size and converts either way, implicitly, to the XNA
 * rectangle by copying the four fields.
 */
using XNA = Microsoft.Xna.Framework;

namespace Galsavel.Framework.Integration
{
    /// <summary>
    /// Rect is a data type used instead of FNA.Rectangle
    /// </summary>
    public struct Rect
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rect(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Right is X plus Width, one past the last column: X 2, Width 3 gives 5.
        /// </summary>
        public int Right { get { return X + Width; } }

        public static implicit operator XNA.Rectangle(Rect r)
        {
            return new XNA.Rectangle(r.X, r.Y, r.Width, r.Height);
        }

        public static implicit operator Rect(XNA.Rectangle r)
        {
            return new Rect(r.X, r.Y, r.Width, r.Height);
        }
    }
}
