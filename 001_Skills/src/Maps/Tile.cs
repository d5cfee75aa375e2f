namespace MidBossClassic.Maps
{
    public enum TileType : byte
    {
        OutOfBounds,
        Wall,
        Floor,
        StairsUp,
        StairsDown
    }

    public class Tile
    {
        public TileType Type;

        public Tile(TileType type)
        {
            Type = type;
        }

        /// <summary>
        /// Whether mobiles can stand here and see through it.
        /// </summary>
        public bool Walkable
        {
            get { return Type == TileType.Floor || Type == TileType.StairsUp || Type == TileType.StairsDown; }
        }
    }

    /// <summary>
    /// What lies beyond the edge of a level.
    /// </summary>
    public class TileOutOfBounds : Tile
    {
        public TileOutOfBounds() : base(TileType.OutOfBounds)
        {
        }
    }

    /// <summary>
    /// One cell of a level's grid of rooms: Floor is the open part, in tiles from the cell's corner.
    /// </summary>
    public class Room
    {
        public int X;
        public int Y;
        public int Size;
        public RECT Floor;
        public int Hazard;
        public System.Collections.Generic.List<Room> Links = new System.Collections.Generic.List<Room>();

        public Room(int x, int y, int size, RECT floor)
        {
            X = x;
            Y = y;
            Size = size;
            Floor = floor;
        }

        public POINT Center
        {
            get { return new POINT(X * Size + Floor.X + Floor.Width / 2, Y * Size + Floor.Y + Floor.Height / 2); }
        }
    }
}
