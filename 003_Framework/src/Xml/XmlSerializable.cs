/*
 * Contracts for converting objects to and from XElement: untyped, typed through T, and an
 * automatic variant.
 */
using System.Xml;
using System.Xml.Linq;

namespace Galsavel.Framework.Xml
{
    public interface IXSerializable
    {
        object FillFromXml(XElement xml);
        XElement ToXml(string name = null);
    }
    public interface IXSerializable<T> : IXSerializable
    {
        T FromXml(XElement xml);
    }
    public interface IXAutoSerializable<T>
    {
        /// <summary>
        /// xml defaults to null, so callers may leave out an existing element.
        /// </summary>
        XElement ToAutoXml(XElement xml = null);
        void FromAutoXml(XElement xml);
    }
}
