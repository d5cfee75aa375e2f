/*
 * Byte-sized tile graphic identifiers in which several names share one value, so a value maps back
 * to no single name.
 */
using System;

namespace MidBoss.Environments
{
    public enum TileGraphic : byte
    {
        Default = 0,
        Void = 1,
        #region Floors
        CarpetRed = 2,
        CarpetGreen = CarpetRed + 1,
        CarpetBlue = CarpetGreen + 1,
        Cobble = CarpetBlue + 1,
        MarbleLight = Cobble + 1,
        MarbleDark = MarbleLight + 1,
        StonePaver = MarbleDark + 1,
        #endregion
        #region Cratefish Statues
        /// <summary>
        /// Reuses 2 and 3: CratefishKing equals CarpetRed and CratefishStatue equals CarpetGreen.
        /// </summary>
        CratefishKing = CarpetRed,
        CratefishStatue = CratefishKing + 1,
        #endregion
        /// <summary>
        /// Numbering resumes after StonePaver (8), so Smoke is 9, Acid 10 and Wool 22.
        /// </summary>
        Smoke = StonePaver + 1,
        Acid,
        Bricks,
        CarpetBrick,
        Chasm,
        Dirt,
        ForgeEdge,
        GreyCarpet,
        Stone,
        StoneFloor,
        Striped,
        StripedAlt,
        StripedAlt2,
        Wool,

        // Names the rooms and the tileset registration use for the graphics above.
        Floor = Default,
        Walkable = Default,
        Carpet = CarpetRed,
        GreenCarpet = CarpetGreen,
        Cobblestone = Cobble,
    }
}
