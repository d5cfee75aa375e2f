/*
 * Names minimap tile shapes as sums of MiniMapFlags bits; wall shapes use only the edge bits (2,
 * 8, 32, 128) and corner shapes only the diagonal bits (1, 4, 64, 256), so the two families never
 * share a bit.
 */
namespace MidBoss.GUI
{
    public enum MiniMapType : int
    {
        /* WALLS */
        WallBottom = ((int)MiniMapFlags.Bottom),
        WallLeft = ((int)MiniMapFlags.Left),
        WallTop = ((int)MiniMapFlags.Top),
        WallRight = ((int)MiniMapFlags.Right),

        /// <summary>
        /// Because each flag is a distinct bit, addition equals bitwise OR: WallTopLeft = Left 8 +
        /// Top 2 = 10.
        /// </summary>
        WallTopLeft = WallLeft + WallTop,
        WallTopRight = WallRight + WallTop,
        WallBottomRight = WallRight + WallBottom,
        WallBottomLeft = WallLeft + WallBottom,
        WallLeftRight = WallLeft + WallRight,
        WallTopBottom = WallTop + WallBottom,

        /// <summary>
        /// Three-edge shapes are named by the missing edge, e.g. WallNoTop = 8 + 32 + 128 = 168.
        /// </summary>
        WallNoTop = WallLeft + WallRight + WallBottom,
        WallNoBottom = WallLeft + WallRight + WallTop,
        WallNoRight = WallTop + WallBottom + WallLeft,
        WallNoLeft = WallTop + WallBottom + WallRight,

        /// <summary>
        /// All four edge bits: 2 + 8 + 32 + 128 = 170.
        /// </summary>
        WallFull = WallTop + WallBottom + WallLeft + WallRight,


        /* CORNERS */
        CornerBottomRight = ((int)MiniMapFlags.BottomRight),
        CornerBottomLeft = ((int)MiniMapFlags.BottomLeft),
        CornerTopLeft = ((int)MiniMapFlags.TopLeft),
        CornerTopRight = ((int)MiniMapFlags.TopRight),

        /// <summary>
        /// Pairs of corner bits, e.g. CornerRight = TopRight 4 + BottomRight 256 = 260.
        /// </summary>
        CornerRight = CornerTopRight + CornerBottomRight,
        CornerBottom = CornerBottomLeft + CornerBottomRight,
        CornerLeft = CornerBottomLeft + CornerTopLeft,
        CornerTop = CornerTopLeft + CornerTopRight,

        CornerTopLeftBottomRight = CornerTopLeft + CornerBottomRight,
        CornerBottomLeftTopRight = CornerBottomLeft + CornerTopRight,

        /// <summary>
        /// A diagonal pair plus one more corner, e.g. CornerNoTopRight = 1 + 256 + 64 = 321.
        /// </summary>
        CornerNoTopRight = CornerTopLeftBottomRight + CornerBottomLeft,
        CornerNoBottomRight = CornerBottomLeftTopRight + CornerTopLeft,
        CornerNoBottomLeft = CornerTopLeftBottomRight + CornerTopRight,
        CornerNoTopLeft = CornerBottomLeftTopRight + CornerBottomRight,


        /// <summary>
        /// unchecked is needed because 0xFFFFFFFF exceeds int range; the value becomes -1, with
        /// every bit set.
        /// </summary>
        Floor = unchecked((int)0xFFFFFFFF),
    }

}
