using XNA = Microsoft.Xna.Framework;

namespace Galsavel.Framework.Integration
{
    /// <summary>
    /// Pnt is a data type used instead of FNA.Point
    /// </summary>
    public struct Pnt
    {
        public int X;
        public int Y;

        public Pnt(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static implicit operator XNA.Point(Pnt p)
        {
            return new XNA.Point(p.X, p.Y);
        }

        public static implicit operator Pnt(XNA.Point p)
        {
            return new Pnt(p.X, p.Y);
        }
    }
}
