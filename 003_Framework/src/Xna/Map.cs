/*
 * Declares TileQuadrant, which names a tile's center (explicitly zero) and its four corners,
 * numbered one to four.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Integration;
using Galsavel.Framework.Xna;

namespace Galsavel.Framework.Xna
{
    public enum TileQuadrant
    {
        Center = 0,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
