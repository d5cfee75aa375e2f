/*
 * Holds a double-precision 2D vector. It converts to and from the XNA float Vector2, and it is
 * read from and written to an XML element with x and y attributes.
 */
using System;
using System.Xml.Linq;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// A two-dimensional vector with double precision.
    /// </summary>
    public struct Vector2D : IXSerializable<Vector2D>
    {
        public double X;
        public double Y;

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double Length()
        {
            return Math.Sqrt(X * X + Y * Y);
        }

        public double GetRotation(RotationOrigin origin)
        {
            return VectorMath.GetRotation(this, origin);
        }

        public static double Dot(Vector2D a, Vector2D b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public static Vector2D operator -(Vector2D a, Vector2D b)
        {
            return new Vector2D(a.X - b.X, a.Y - b.Y);
        }

        /// <summary>
        /// Implicit, since every float fits in a double without loss.
        /// </summary>
        public static implicit operator Vector2D(Vector2 v)
        {
            return new Vector2D(v.X, v.Y);
        }

        /// <summary>
        /// Explicit, because each component is cast down to float and may lose precision.
        /// </summary>
        public static explicit operator Vector2(Vector2D v)
        {
            return new Vector2((float)v.X, (float)v.Y);
        }

        /// <summary>
        /// A missing x or y attribute reads as 0. The result comes from the element only, never
        /// from this instance, so default(Vector2D) can be used to call it.
        /// </summary>
        public Vector2D FromXml(XElement xml)
        {
            return new Vector2D(xml.AttributeToDouble("x", 0), xml.AttributeToDouble("y", 0));
        }

        /// <summary>
        /// Returns the parsed vector boxed; the instance it is called on is left unchanged.
        /// </summary>
        public object FillFromXml(XElement xml)
        {
            return FromXml(xml);
        }

        public XElement ToXml(string name = null)
        {
            // The element is always named Vector2D; the name argument only goes to
            // XmlHelper.AddNameTo.
            var xml = new XElement("Vector2D", new XAttribute("x", X), new XAttribute("y", Y));
            XmlHelper.AddNameTo(xml, name);
            return xml;
        }
    }
}
