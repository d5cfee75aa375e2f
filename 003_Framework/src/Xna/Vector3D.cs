/*
 * Holds a double-precision 3D vector with the usual arithmetic, dot and cross products, and linear
 * interpolation. Equality compares the components exactly. It converts to and from the XNA float
 * Vector3 and is read from and written to a Vector3D XML element with x, y and z attributes.
 */
using System;
using System.Xml.Linq;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// A three-dimensional vector with double precision.
    /// </summary>
    public struct Vector3D : IEquatable<Vector3D>, IXSerializable<Vector3D>
    {
        public static readonly Vector3D Zero = new Vector3D(0, 0, 0);
        public static readonly Vector3D One = new Vector3D(1, 1, 1);

        public double X;
        public double Y;
        public double Z;

        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double Length()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        /// <summary>
        /// Scales this vector to a length of one.
        /// </summary>
        public void Normalize()
        {
            // Changes this struct in place. When called on a readonly field such as Zero, it works
            // on a copy and leaves the field as it was. For a zero vector the length is 0, so each
            // component becomes NaN.
            double length = Length();
            X /= length;
            Y /= length;
            Z /= length;
        }

        public static double Dot(Vector3D a, Vector3D b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static Vector3D Cross(Vector3D a, Vector3D b)
        {
            // Follows the right-hand rule; for example (1,0,0) × (0,1,0) gives (0·0−0·1, 0·0−1·0,
            // 1·1−0·0) = (0,0,1).
            return new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static Vector3D Lerp(Vector3D from, Vector3D to, double amount)
        {
            // The amount is not clamped: 0 gives from, 1 gives to, and other values extrapolate,
            // so 1.5 between 0 and 10 gives 15.
            return new Vector3D(from.X + (to.X - from.X) * amount, from.Y + (to.Y - from.Y) * amount, from.Z + (to.Z - from.Z) * amount);
        }

        public static Vector3D operator +(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3D operator -(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3D operator -(Vector3D v)
        {
            return new Vector3D(-v.X, -v.Y, -v.Z);
        }

        public static Vector3D operator *(Vector3D v, double scale)
        {
            return new Vector3D(v.X * scale, v.Y * scale, v.Z * scale);
        }

        public static Vector3D operator *(Vector3D a, Vector3D b)
        {
            // Multiplies component by component, so (1,2,3) * (4,5,6) gives (4,10,18).
            return new Vector3D(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
        }

        public static Vector3D operator /(Vector3D v, double divider)
        {
            return new Vector3D(v.X / divider, v.Y / divider, v.Z / divider);
        }

        public static bool operator ==(Vector3D a, Vector3D b)
        {
            // Compares exactly, with no tolerance. A NaN component makes this false, even when a
            // vector is compared with itself.
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Vector3D a, Vector3D b)
        {
            return !(a == b);
        }

        public static implicit operator Vector3D(Vector3 v)
        {
            return new Vector3D(v.X, v.Y, v.Z);
        }

        public static explicit operator Vector3(Vector3D v)
        {
            return new Vector3((float)v.X, (float)v.Y, (float)v.Z);
        }

        public bool Equals(Vector3D other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            // Only a boxed Vector3D can match; a Vector3 passed as object gives false, because no
            // conversion runs.
            return obj is Vector3D && Equals((Vector3D)obj);
        }

        public override int GetHashCode()
        {
            // The Y and Z hashes are multiplied by different constants before the XOR, so swapped
            // components such as (1,2,0) and (2,1,0) are less likely to collide.
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        }

        public Vector3D FromXml(XElement xml)
        {
            // A missing x, y or z attribute reads as 0.
            return new Vector3D(xml.AttributeToDouble("x", 0), xml.AttributeToDouble("y", 0), xml.AttributeToDouble("z", 0));
        }

        public object FillFromXml(XElement xml)
        {
            return FromXml(xml);
        }

        public XElement ToXml(string name = null)
        {
            var xml = new XElement("Vector3D", new XAttribute("x", X), new XAttribute("y", Y), new XAttribute("z", Z));
            XmlHelper.AddNameTo(xml, name);
            return xml;
        }
    }
}
