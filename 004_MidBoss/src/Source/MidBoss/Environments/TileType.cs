using System;

namespace MidBoss.Environments
{
    public enum TileType : byte
    {
        Void,
        Floor,
        Wall,
        Stairs,
        ClosedDoor,
        OpenDoor,
        Impassable,
        ClosedPortcullis,
        OpenPortcullis,
    }

}
