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
        CratefishKing = CarpetRed,
        CratefishStatue = CratefishKing + 1,
        #endregion
    }
}
