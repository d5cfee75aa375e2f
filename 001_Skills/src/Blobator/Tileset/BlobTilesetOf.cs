using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MidBossClassic;

namespace Blobator.Tileset
{
    /// <summary>
    /// A blob tileset: each of the 256 ways the eight neighbours of a tile can match it picks a region
    /// of one image. The data (JSON, or XML through FromXmlFile) names the image, the bit of each
    /// neighbour, and the tiles: a source rectangle and the neighbour masks that use it.
    /// </summary>
    public abstract class BlobTileset<TTexture, TRegion> : BlobTileset
    {
        private static readonly string[] neighbours = { "topLeft", "top", "topRight", "right", "bottomRight", "bottom", "bottomLeft", "left" };

        private Dictionary<string, int> bits = new Dictionary<string, int>();
        private Dictionary<int, TRegion> tiles = new Dictionary<int, TRegion>();

        protected TTexture Image;

        /// <summary>
        /// A tileset filled in by its subclass; the neighbour bits are 1, 2, 4 ... 128 clockwise from the top left.
        /// </summary>
        protected BlobTileset()
        {
            for (int i = 0; i < neighbours.Length; i++)
                bits[neighbours[i]] = 1 << i;
        }

        protected BlobTileset(Dictionary<string, object> json) : this()
        {
            ImageFromJson(json);
            BitsFromJson(json);
            TilesFromJson(json);
        }

        protected abstract TTexture LoadImage(string path);

        protected abstract TRegion LoadRegion(TTexture image, int x, int y, int width, int height);

        protected void ImageFromJson(Dictionary<string, object> json)
        {
            Image = LoadImage(Convert.ToString(Get(json, "image"), CultureInfo.InvariantCulture));
        }

        protected void BitsFromJson(Dictionary<string, object> json)
        {
            var data = Get(json, "bits") as Dictionary<string, object>;
            if (data == null)
                throw new TilesetDataException("Tileset bits are no dictionary");
            foreach (var name in neighbours)
                bits[name] = ToInt(Get(data, name));
        }

        protected void TilesFromJson(Dictionary<string, object> json)
        {
            var list = Get(json, "tiles") as List<object>;
            if (list == null)
                throw new TilesetDataException("Tileset tiles are no list");
            foreach (var item in list)
            {
                var tile = item as Dictionary<string, object>;
                var source = tile == null ? null : Get(tile, "source") as Dictionary<string, object>;
                if (source == null)
                    throw new TilesetDataException("Tileset tile has no source");
                TRegion region = LoadRegion(Image, ToInt(Get(source, "x")), ToInt(Get(source, "y")), ToInt(Get(source, "width")), ToInt(Get(source, "height")));
                var indices = Get(tile, "indices");
                var values = indices as List<object> ?? Convert.ToString(indices, CultureInfo.InvariantCulture)
                    .Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Cast<object>().ToList();
                foreach (var index in values)
                    this[ToInt(index)] = region;
            }
        }

        private static object Get(Dictionary<string, object> data, string key)
        {
            object value;
            if (!data.TryGetValue(key, out value))
                throw new TilesetDataException("Tileset data has no " + key);
            return value;
        }

        private static int ToInt(object value)
        {
            try
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException e)
            {
                throw new TilesetDataException("Tileset value " + value + " is no number", e);
            }
        }

        /// <summary>
        /// The mask of the neighbours that match (are true).
        /// </summary>
        public int IndexFromTiles(bool topLeft, bool top, bool topRight, bool right, bool bottomRight, bool bottom, bool bottomLeft, bool left)
        {
            bool[] matches = { topLeft, top, topRight, right, bottomRight, bottom, bottomLeft, left };
            int index = 0;
            for (int i = 0; i < neighbours.Length; i++)
                if (matches[i])
                    index |= bits[neighbours[i]];
            return index;
        }

        /// <summary>
        /// The region for a mask, through GetTile (the default where none is set).
        /// </summary>
        public TRegion this[int index]
        {
            get { TRegion region; return GetTile(index, out region) ? region : default(TRegion); }
            set { tiles[index] = value; }
        }

        public virtual bool GetTile(int index, out TRegion region)
        {
            return tiles.TryGetValue(index, out region);
        }

        /// <summary>
        /// The region for these matching neighbours (the default where none is set).
        /// </summary>
        public TRegion GetTile(bool topLeft, bool top, bool topRight, bool right, bool bottomRight, bool bottom, bool bottomLeft, bool left)
        {
            TRegion region;
            GetTile(IndexFromTiles(topLeft, top, topRight, right, bottomRight, bottom, bottomLeft, left), out region);
            return region;
        }
    }
}
