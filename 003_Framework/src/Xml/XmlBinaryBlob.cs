/*
 * Turns a byte array into one element of base64 text and back.
 */
using System;
using System.Xml.Linq;

namespace Galsavel.Framework.Xml
{
    /// <summary>
    /// Bytes kept in XML as base64 text.
    /// </summary>
    public class XmlBinaryBlob : IXSerializable<XmlBinaryBlob>
    {
        public XmlBinaryBlob()
            : this(new byte[0])
        {
        }

        public XmlBinaryBlob(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; set; }

        /// <summary>
        /// Returns a new blob decoded from the element text and leaves this one unchanged;
        /// FillFromXml does the same.
        /// </summary>
        public XmlBinaryBlob FromXml(XElement xml)
        {
            return new XmlBinaryBlob(Convert.FromBase64String(xml.Value));
        }

        public object FillFromXml(XElement xml)
        {
            return FromXml(xml);
        }

        public XElement ToXml(string name = null)
        {
            // The element is always named XmlBinaryBlob; the optional name goes through
            // XmlHelper.AddNameTo.
            var xml = new XElement("XmlBinaryBlob", Convert.ToBase64String(Data));
            XmlHelper.AddNameTo(xml, name);
            return xml;
        }
    }
}
