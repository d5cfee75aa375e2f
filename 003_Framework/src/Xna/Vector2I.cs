/*
 * Holds a pair of integers, read from and written to a Vector2I XML element with x and y
 * attributes. A missing attribute reads as 0.
 */
using System.Xml.Linq;
using Galsavel.Framework.Xml;

namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// A two-dimensional vector of whole numbers.
    /// </summary>
    public struct Vector2I : IXSerializable<Vector2I>
    {
        public int X;
        public int Y;

        public Vector2I(int x, int y)
        {
            X = x;
            Y = y;
        }

        public Vector2I FromXml(XElement xml)
        {
            return new Vector2I(xml.AttributeToInt("x", 0), xml.AttributeToInt("y", 0));
        }

        /// <summary>
        /// Boxes the new value that FromXml builds; the struct it is called on is not filled in
        /// place.
        /// </summary>
        public object FillFromXml(XElement xml)
        {
            return FromXml(xml);
        }

        public XElement ToXml(string name = null)
        {
            var xml = new XElement("Vector2I", new XAttribute("x", X), new XAttribute("y", Y));
            XmlHelper.AddNameTo(xml, name);
            return xml;
        }
    }
}
