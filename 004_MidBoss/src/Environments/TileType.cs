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
        LargeBush,
        Concrete,
        Metal,
        KingStomp,

        // Names the generators and views use for the types above.
        None = Void,
        Empty = Void,
        Portcullis = ClosedPortcullis,
        Wooden = Floor,
    }

}
