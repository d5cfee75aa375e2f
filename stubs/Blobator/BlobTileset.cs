// Stand-in for the Blobator tileset library (not served by any registry): the blob tileset that
// 004_MidBoss/src/MidBoss-Source/Graphics/Tileset.cs builds on. A blob tileset maps each way a tile's
// eight neighbours can match it (one bit per neighbour) to a region of the tileset's image; its
// definition (image, bits, tiles) is read from an XML file into plain dictionaries and lists.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Blobator.Tileset
{
    /// <summary>
    /// Reads blob tileset definitions.
    /// </summary>
    public static class BlobTileset
    {
        /// <summary>
        /// Reads an XML file into dictionaries (elements with named children, and attributes),
        /// lists (elements whose children all share one name) and values (ints where they parse, else strings).
        /// </summary>
        public static Dictionary<string, object> FromXmlFile(string path)
        {
            return FromElement(XDocument.Load(path).Root) as Dictionary<string, object>;
        }

        private static object FromElement(XElement element)
        {
            var children = element.Elements().ToList();

            if (children.Count == 0 && !element.HasAttributes)
            {
                return FromValue(element.Value);
            }

            if (children.Count > 1 && !element.HasAttributes && children.All(c => c.Name == children[0].Name))
            {
                return children.Select(FromElement).ToList();
            }

            var dictionary = new Dictionary<string, object>();

            foreach (var attribute in element.Attributes())
            {
                dictionary[attribute.Name.LocalName] = FromValue(attribute.Value);
            }

            foreach (var child in children)
            {
                dictionary[child.Name.LocalName] = FromElement(child);
            }

            return dictionary;
        }

        private static object FromValue(string value)
        {
            int number;

            if (int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }

            return value.Trim();
        }
    }

    /// <summary>
    /// A tileset whose tiles are picked by which of a tile's eight neighbours match it.
    /// </summary>
    /// <typeparam name="TImage">The type of the tileset's image.</typeparam>
    /// <typeparam name="TRegion">The type of a tile's region of the image.</typeparam>
    public abstract class BlobTileset<TImage, TRegion>
    {
        private static readonly string[] directions = { "topLeft", "top", "topRight", "right", "bottomRight", "bottom", "bottomLeft", "left" };

        private int[] bits = { 1, 2, 4, 8, 16, 32, 64, 128 };
        private Dictionary<int, TRegion> tiles = new Dictionary<int, TRegion>();
        private TImage image;

        protected abstract TImage LoadImage(string path);

        protected abstract TRegion LoadRegion(TImage image, int x, int y, int width, int height);

        /// <summary>Loads the image named by the definition's "image".</summary>
        protected void ImageFromJson(Dictionary<string, object> json)
        {
            image = LoadImage(Convert.ToString(json["image"], CultureInfo.InvariantCulture));
        }

        /// <summary>Reads the bit of each neighbour from the definition's "bits", where it has one.</summary>
        protected void BitsFromJson(Dictionary<string, object> json)
        {
            object value;

            if (!json.TryGetValue("bits", out value) || !(value is Dictionary<string, object>))
            {
                return;
            }

            var names = (Dictionary<string, object>)value;

            for (int i = 0; i < directions.Length; i++)
            {
                if (names.TryGetValue(directions[i], out value))
                {
                    bits[i] = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>Loads each of the definition's "tiles": a source region and the indices it is drawn for.</summary>
        protected void TilesFromJson(Dictionary<string, object> json)
        {
            foreach (var item in AsList(json["tiles"]))
            {
                var tile = (Dictionary<string, object>)item;
                var source = (Dictionary<string, object>)tile["source"];
                var region = LoadRegion(image,
                    Convert.ToInt32(source["x"], CultureInfo.InvariantCulture),
                    Convert.ToInt32(source["y"], CultureInfo.InvariantCulture),
                    Convert.ToInt32(source["width"], CultureInfo.InvariantCulture),
                    Convert.ToInt32(source["height"], CultureInfo.InvariantCulture));

                foreach (var index in AsList(tile["indices"]).SelectMany(Indices))
                {
                    tiles[index] = region;
                }
            }
        }

        private static IEnumerable<object> AsList(object value)
        {
            if (value is List<object>)
            {
                return (List<object>)value;
            }

            if (value is Dictionary<string, object>)
            {
                return ((Dictionary<string, object>)value).Values;
            }

            return new[] { value };
        }

        private static IEnumerable<int> Indices(object value)
        {
            if (value is string)
            {
                return ((string)value).Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => int.Parse(s, CultureInfo.InvariantCulture));
            }

            return new[] { Convert.ToInt32(value, CultureInfo.InvariantCulture) };
        }

        /// <summary>
        /// Gets the index for which of the neighbours, clockwise from the top left, match the tile.
        /// </summary>
        public int IndexFromTiles(bool topLeft, bool top, bool topRight, bool right, bool bottomRight, bool bottom, bool bottomLeft, bool left)
        {
            var matches = new[] { topLeft, top, topRight, right, bottomRight, bottom, bottomLeft, left };
            int index = 0;

            for (int i = 0; i < matches.Length; i++)
            {
                if (matches[i])
                {
                    index |= bits[i];
                }
            }

            return index;
        }

        /// <summary>Gets the region drawn for an index; false when the tileset has none.</summary>
        public virtual bool GetTile(int index, out TRegion region)
        {
            return tiles.TryGetValue(index, out region);
        }

        /// <summary>The region drawn for an index, or the default when there is none.</summary>
        public TRegion this[int index]
        {
            get
            {
                TRegion region;
                return GetTile(index, out region) ? region : default(TRegion);
            }
            set
            {
                tiles[index] = value;
            }
        }
    }
}
