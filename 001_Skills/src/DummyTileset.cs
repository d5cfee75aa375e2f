/*
 * Turns the non-floor pattern of the eight tiles around a map cell into a small style number. It
 * does this by handing a built-in blob tileset description to the BlobTileset base and then
 * remapping the number that base hands back. The static description defines eight direction bits
 * and 47 source rectangles of 32 by 32 pixels, each listing the neighbour masks it serves. No
 * image is ever loaded, and each rectangle is reduced to its position number in a grid seven cells
 * wide. StyleFromTiles reads a 3x3 block, flags each neighbour that is not floor, stairs down or
 * stairs up, passes the eight flags to GetTile and translates the result through a fixed table.
 */
using MidBossClassic.Maps;
using Blobator.Tileset;
using System.Collections.Generic;

namespace MidBossClassic
{
    /// <summary>
    /// The type arguments make an image a bare object and a region an int, so the regions this
    /// class produces are plain grid numbers rather than pixel data.
    /// </summary>
    public class DummyTileset : BlobTileset<object, int>
    {
        /// <summary>
        /// Tileset description in the nested dictionary and list shape the base constructor takes;
        /// being static, one copy is shared by every instance. The "bits" map gives each neighbour
        /// its own bit, so a neighbour pattern is a mask from 0 to 255. Each "tiles" entry pairs a
        /// rectangle with its masks: mask 2 (top only) sits under x 32, y 0. The first entry's
        /// masks 0, 1, 4, 5 and so on differ only in corner bits 1, 4, 16 and 64, with top, right,
        /// bottom and left clear. Rectangles run left to right in rows of seven, 32 pixels apart.
        /// </summary>
        private static readonly Dictionary<string, object> json = new Dictionary<string, object>
        {
            { "image", "blob.png" },
            {
                "bits",
                new Dictionary<string, object>
                {
                    { "topLeft", 1 },
                    { "top", 2 },
                    { "topRight", 4 },
                    { "right", 8 },
                    { "bottomRight", 16 },
                    { "bottom", 32 },
                    { "bottomLeft", 64 },
                    { "left", 128 }
                }
            },
            {
                "tiles",
                new List<object>
                {
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 0 }, { "y", 0 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 0, 1, 4, 5, 16, 17, 20, 21, 64, 65, 68, 69, 80, 81, 84, 85 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 32 }, { "y", 0 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 2, 3, 6, 7, 18, 19, 22, 23, 66, 67, 70, 71, 82, 83, 86, 87 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 64 }, { "y", 0 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 8, 9, 12, 13, 24, 25, 28, 29, 72, 73, 76, 77, 88, 89, 92, 93 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 96 }, { "y", 0 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 10, 11, 26, 27, 74, 75, 90, 91 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 128 }, { "y", 0 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 14, 15, 30, 31, 78, 79, 94, 95 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 160 }, { "y", 0 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 32, 33, 36, 37, 48, 49, 52, 53, 96, 97, 100, 101, 112, 113, 116, 117 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 192 }, { "y", 0 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 34, 35, 38, 39, 50, 51, 54, 55, 98, 99, 102, 103, 114, 115, 118, 119 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 0 }, { "y", 32 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 40, 41, 44, 45, 104, 105, 108, 109 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 32 }, { "y", 32 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 42, 43, 106, 107 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 64 }, { "y", 32 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 46, 47, 110, 111 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 96 }, { "y", 32 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 56, 57, 60, 61, 120, 121, 124, 125 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 128 }, { "y", 32 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 58, 59, 122, 123 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 160 }, { "y", 32 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 62, 63, 126, 127 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 192 }, { "y", 32 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 128, 129, 132, 133, 144, 145, 148, 149, 192, 193, 196, 197, 208, 209, 212, 213 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 0 }, { "y", 64 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 130, 134, 146, 150, 194, 198, 210, 214 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 32 }, { "y", 64 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 131, 135, 147, 151, 195, 199, 211, 215 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 64 }, { "y", 64 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 136, 137, 140, 141, 152, 153, 156, 157, 200, 201, 204, 205, 216, 217, 220, 221 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 96 }, { "y", 64 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 138, 154, 202, 218 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 128 }, { "y", 64 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 139, 155, 203, 219 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 160 }, { "y", 64 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 142, 158, 206, 222 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 192 }, { "y", 64 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 143, 159, 207, 223 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 0 }, { "y", 96 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 160, 161, 164, 165, 176, 177, 180, 181 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 32 }, { "y", 96 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 162, 166, 178, 182 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 64 }, { "y", 96 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 163, 167, 179, 183 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 96 }, { "y", 96 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 168, 169, 172, 173 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 128 }, { "y", 96 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 170 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 160 }, { "y", 96 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 171 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 192 }, { "y", 96 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 174 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 0 }, { "y", 128 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 175 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 32 }, { "y", 128 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 184, 185, 188, 189 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 64 }, { "y", 128 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 186 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 96 }, { "y", 128 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 187 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 128 }, { "y", 128 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 190 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 160 }, { "y", 128 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 191 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 192 }, { "y", 128 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 224, 225, 228, 229, 240, 241, 244, 245 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 0 }, { "y", 160 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 226, 230, 242, 246 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 32 }, { "y", 160 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 227, 231, 243, 247 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 64 }, { "y", 160 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 232, 233, 236, 237 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 96 }, { "y", 160 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 234 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 128 }, { "y", 160 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 235 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 160 }, { "y", 160 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 238 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 192 }, { "y", 160 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 239 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 0 }, { "y", 192 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 248, 249, 252, 253 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 32 }, { "y", 192 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 250 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 64 }, { "y", 192 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 251 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 96 }, { "y", 192 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 254 } }
                    },
                    new Dictionary<string, object>
                    {
                        { "source", new Dictionary<string, object> { { "x", 128 }, { "y", 192 }, { "width", 32 }, { "height", 32 } } },
                        { "indices", new List<object> { 255 } }
                    }
                }
            }
        };

        /// <summary>
        /// Hands the shared description to the BlobTileset constructor; the class adds no setup of
        /// its own.
        /// </summary>
        public DummyTileset() : base(json)
        {
        }

        /// <summary>
        /// The path argument, "blob.png" in the description, is ignored and no file is read.
        /// </summary>
        protected override object LoadImage(string path)
        {
            // A fresh empty object is enough because LoadRegion below never looks at its image
            // argument.
            return new object();
        }

        /// <summary>
        /// Numbers a rectangle by its place in a grid seven cells wide, counting from zero along
        /// each row; the image argument plays no part in the result.
        /// </summary>
        protected override int LoadRegion(object image, int x, int y, int width, int height)
        {
            // Integer division gives column and row, and the row is multiplied by seven after
            // dividing: with the 32-pixel rectangles of the description, x 64 and y 32 give 2 + 1
            // * 7 = 9, and the last rectangle at x 128, y 192 gives 4 + 6 * 7 = 46. A width or
            // height of zero would throw a DivideByZeroException.
            return x / width + y / height * 7;
        }

        /// <summary>
        /// Expects tiles to be at least 3 by 3 and indexed [x, y], with [1, 1] as the centre, which
        /// is never read; a smaller array throws IndexOutOfRangeException when a neighbour is read.
        /// </summary>
        public int StyleFromTiles(Tile[,] tiles)
        {
            // The arguments follow the same clockwise order as the "bits" map, from top-left round
            // to left, and each is true when that neighbour is not floor. A cell whose only
            // non-floor neighbour is [1, 0] above it has just the top flag set, which corresponds
            // to mask 2.
            var id = GetTile(
                !IsFloor(tiles[0, 0]),
                !IsFloor(tiles[1, 0]),
                !IsFloor(tiles[2, 0]),
                !IsFloor(tiles[2, 1]),
                !IsFloor(tiles[2, 2]),
                !IsFloor(tiles[1, 2]),
                !IsFloor(tiles[0, 2]),
                !IsFloor(tiles[0, 1]));
            // Maps the number from GetTile onto the smaller set of styles 0 to 11. The cases 0 to
            // 46 line up with the 47 grid numbers LoadRegion yields, and many numbers share a
            // style, such as 7 to 11 all giving 2.
            switch (id)
            {
                // Grid number 0 is the rectangle at x 0, y 0, whose masks have no side bit set,
                // only corner bits.
                case 0: return 0;
                // Grid number 1 is the rectangle at x 32, y 0, listed for masks such as 2, 3 and 6
                // where top is the only side bit set.
                case 1: return 11;
                case 2: return 6;
                case 3: return 6;
                case 4: return 6;
                // Grid number 5 (x 160, y 0) is listed for masks where bottom (32) is the only
                // side bit. It shares style 7 with grid number 21 (x 0, y 96), whose masks set
                // bottom and left (160 = 128 + 32), and with grid number 34 (x 192, y 128).
                case 5: return 7;
                case 6: return 1;
                case 7: return 2;
                case 8: return 2;
                case 9: return 2;
                case 10: return 2;
                case 11: return 2;
                case 12: return 1;
                // Grid number 13 (x 192, y 32) is listed for masks where left (128) is the only
                // side bit, such as 128, 129 and 132.
                case 13: return 10;
                case 14: return 3;
                case 15: return 3;
                case 16: return 0;
                case 17: return 0;
                case 18: return 0;
                case 19: return 0;
                case 20: return 0;
                case 21: return 7;
                case 22: return 1;
                case 23: return 1;
                case 24: return 2;
                case 25: return 2;
                case 26: return 2;
                case 27: return 2;
                case 28: return 2;
                case 29: return 2;
                case 30: return 2;
                case 31: return 2;
                case 32: return 1;
                case 33: return 5;
                case 34: return 7;
                case 35: return 1;
                case 36: return 1;
                case 37: return 2;
                case 38: return 2;
                case 39: return 2;
                case 40: return 2;
                case 41: return 2;
                case 42: return 0;
                case 43: return 0;
                case 44: return 4;
                case 45: return 3;
                // Grid number 46 (x 128, y 192) is listed only for mask 255, all eight neighbours
                // non-floor, and is mapped to style 0 like grid number 0.
                case 46: return 0;
                // Any number outside 0 to 46, negatives included, falls back to style 0.
                default: return 0;
            }
        }

        /// <summary>
        /// Decides which neighbours count as open in StyleFromTiles; its result is negated there,
        /// so a true here leaves that neighbour's flag clear.
        /// </summary>
        private bool IsFloor(Tile tile)
        {
            switch (tile.Type)
            {
                // Stairs in either direction count as floor, so a staircase next to a cell affects
                // its style the same way as plain floor.
                case TileType.Floor:
                case TileType.StairsDown:
                case TileType.StairsUp:
                    return true;
                // Every other TileType value counts as not floor and so sets that neighbour's
                // flag.
                default:
                    return false;
            }
        }
    }
}
