using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using MidBossClassic;

namespace Blobator.Tileset
{
    public abstract class BlobTileset
    {

        protected BlobTileset()
        {
        }

        /// <summary>
        /// Read a tileset XML into the same shape as a tileset JSON: attributes and child elements become
        /// dictionary entries, an element whose children all share one name becomes a list, and a leaf
        /// element its text.
        /// </summary>
        public static Dictionary<string, object> FromXmlFile(string path)
        {
            XElement root;
            try
            {
                root = XDocument.Load(path).Root;
            }
            catch (XmlException e)
            {
                throw new TilesetDataException("Tileset " + path + " is not valid XML", e);
            }
            catch (IOException e)
            {
                throw new TilesetDataException("Tileset " + path + " could not be read", e);
            }
            var data = FromXmlElement(root) as Dictionary<string, object>;
            if (data == null)
                throw new TilesetDataException("Tileset " + path + " holds no tileset");
            return data;
        }

        private static object FromXmlElement(XElement element)
        {
            var children = element.Elements().ToList();
            if (!element.HasAttributes && children.Count == 0)
                return element.Value.Trim();
            if (!element.HasAttributes && children.All(c => c.Name == children[0].Name))
                return children.Select(FromXmlElement).ToList();
            var dict = new Dictionary<string, object>();
            foreach (var attribute in element.Attributes())
                dict[attribute.Name.LocalName] = attribute.Value;
            foreach (var child in children)
                dict[child.Name.LocalName] = FromXmlElement(child);
            return dict;
        }
    }
}
