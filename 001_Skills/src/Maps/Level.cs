/*
 * Builds and holds one dungeon floor: a grid of Width by Height rooms, each RoomSize tiles square,
 * carved into a tile array that starts as all wall. Generate puts a random floor rectangle in
 * every room and links the rooms with a depth-first spanning tree plus a few extra corridors. It
 * then places stairs at the start room and at the room most links away, and spawns monsters.
 * Mobiles, keyed by ID, records who is on the floor, and SaveData and Load turn the tiles, stairs
 * and mobiles into a dictionary and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MidBossClassic.Mobs;
using MidBossClassic.Pathing;

namespace MidBossClassic.Maps
{
    public delegate void MobileDeathHandler(Mobile mob, Mobile source);

    /// <summary>
    /// One floor of the dungeon: a grid of rooms joined by corridors, and the mobiles on it.
    /// </summary>
    public class Level
    {
        // the welcome text: the final boss resides on floor 12
        public const int BossFloor = 12;
        /// <summary>
        /// The first floor's hazard cap is StartHazard; each later floor's cap is the hazard passed
        /// in plus HazardStep, so 4 gives 6.
        /// </summary>
        public const int StartHazard = 2;
        public const int HazardStep = 2;

        public int Number;
        public int RoomSize;
        public int Width;
        public int Height;
        public int MaxHazard;
        public Tile[,] Tiles;
        public List<Room> Rooms = new List<Room>();
        public POINT StairsUp;
        public POINT StairsDown;
        public Dictionary<int, Mobile> Mobiles = new Dictionary<int, Mobile>();
        public LevelRenderer Renderer;

        public event MobileDeathHandler OnMobileDeath;

        public Level(int number, int roomSize, int width, int height)
        {
            Number = number;
            RoomSize = roomSize;
            Width = width;
            Height = height;
            // Tiles are indexed [x, y] in tile units, so a 4 by 3 grid of 10-tile rooms gives a 40
            // by 30 array.
            Tiles = new Tile[TileWidth, TileHeight];
            for (int x = 0; x < TileWidth; x++)
                for (int y = 0; y < TileHeight; y++)
                    Tiles[x, y] = new Tile(TileType.Wall);
            Renderer = new LevelRenderer(this);
        }

        public int TileWidth
        {
            get { return Width * RoomSize; }
        }

        public int TileHeight
        {
            get { return Height * RoomSize; }
        }

        /// <summary>
        /// Make floor number floor: width x height rooms of roomSize tiles, every room reachable from
        /// every other, stairs up where the player arrives and stairs down in the room farthest from
        /// them (the boss instead on the boss floor), and monsters up to a hazard HazardStep above the
        /// last floor's. The first floor has no stairs up: the player's imp starts there.
        /// </summary>
        public static Level Generate(int roomSize, int width, int height, int hazard, bool first, int floor = 1)
        {
            var level = new Level(floor, roomSize, width, height);
            level.MaxHazard = first ? StartHazard : hazard + HazardStep;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int w = Rng.RandInt(3, roomSize - 2);
                    int h = Rng.RandInt(3, roomSize - 2);
                    var room = new Room(x, y, roomSize, new RECT(Rng.RandInt(1, roomSize - 1 - w), Rng.RandInt(1, roomSize - 1 - h), w, h));
                    level.Rooms.Add(room);
                    // The room's floor rectangle is relative to its grid cell, so its tiles are
                    // shifted by x * roomSize and y * roomSize; with roomSize 10, room column 2
                    // starts at tile column 20.
                    for (int i = room.Floor.X; i < room.Floor.Right; i++)
                        for (int j = room.Floor.Y; j < room.Floor.Bottom; j++)
                            level.Tiles[x * roomSize + i, y * roomSize + j].Type = TileType.Floor;
                }
            }

            // a random spanning tree of the room grid, then a few loops
            var start = level.Rooms[Rng.RandInt(0, level.Rooms.Count - 1)];
            var visited = new HashSet<Room> { start };
            var stack = new Stack<Room>();
            stack.Push(start);
            while (stack.Count > 0)
            {
                // This is a depth-first backtrack. The room on top links to one random unvisited
                // grid neighbour, which is then pushed, and a room with none left is popped. Each
                // room is visited once, so the links form a tree that joins every room.
                var next = level.Neighbours(stack.Peek()).Where(r => !visited.Contains(r)).ToList();
                if (next.Count == 0)
                {
                    stack.Pop();
                    continue;
                }
                var room = next[Rng.RandInt(0, next.Count - 1)];
                level.Connect(stack.Peek(), room);
                visited.Add(room);
                stack.Push(room);
            }
            // There is one try per eight rooms (a 4 by 4 grid gives 2 tries) to add a loop; a pick
            // that is already linked is skipped, not retried.
            for (int i = 0; i < level.Rooms.Count / 8; i++)
            {
                var room = level.Rooms[Rng.RandInt(0, level.Rooms.Count - 1)];
                var neighbours = level.Neighbours(room).ToList();
                var other = neighbours[Rng.RandInt(0, neighbours.Count - 1)];
                if (!room.Links.Contains(other))
                    level.Connect(room, other);
            }

            // StairsUp always marks the start room's centre, even on the first floor, where no
            // stairs tile is set; stairs down go to the room that Farthest reaches last.
            var end = level.Farthest(start);
            level.StairsUp = start.Center;
            level.StairsDown = end.Center;
            if (!first)
                level.Tiles[level.StairsUp.X, level.StairsUp.Y].Type = TileType.StairsUp;
            // Floors below BossFloor get stairs down in the far room; from BossFloor on, that room
            // holds the Balrog instead.
            if (floor < BossFloor)
                level.Tiles[level.StairsDown.X, level.StairsDown.Y].Type = TileType.StairsDown;
            else
                level.AddMobile(new Balrog(level.StairsDown.X, level.StairsDown.Y));

            if (first)
            {
                var imp = new Imp(level.StairsUp.X, level.StairsUp.Y);
                level.AddMobile(imp);
                Engine.Player.Possess(imp);
                level.Track(imp);
            }

            foreach (var room in level.Rooms)
            {
                // The start room never gets monsters, and each other room gets them about half the
                // time. Hazard is a random value up to MaxHazard, capped at half the floor area,
                // so a 3 by 4 floor caps it at 6.
                if (room == start || Rng.Random() < 0.5)
                    continue;
                room.Hazard = Math.Min(Rng.RandInt(1, level.MaxHazard), room.Floor.Width * room.Floor.Height / 2);
                Spawner.Spawn(level, room);
            }
            return level;
        }

        private IEnumerable<Room> Neighbours(Room room)
        {
            // Neighbours are the rooms one grid step away along a row or a column, never
            // diagonally.
            return Rooms.Where(r => Math.Abs(r.X - room.X) + Math.Abs(r.Y - room.Y) == 1);
        }

        /// <summary>
        /// Dig an L-shaped corridor between the centres of two neighbouring rooms.
        /// </summary>
        private void Connect(Room a, Room b)
        {
            a.Links.Add(b);
            b.Links.Add(a);
            POINT from = a.Center, to = b.Center;
            bool horizontalFirst = Rng.Random() < 0.5;
            // The corner shares one coordinate with each end, so both legs are straight and the
            // corridor is an L, or a single line when the centres line up.
            POINT corner = horizontalFirst ? new POINT(to.X, from.Y) : new POINT(from.X, to.Y);
            Dig(from, corner);
            Dig(corner, to);
        }

        private void Dig(POINT from, POINT to)
        {
            int x = from.X, y = from.Y;
            while (true)
            {
                // Only wall tiles become floor, and each step moves x and y by at most one toward
                // the target.
                if (Tiles[x, y].Type == TileType.Wall)
                    Tiles[x, y].Type = TileType.Floor;
                if (x == to.X && y == to.Y)
                    break;
                x += Math.Sign(to.X - x);
                y += Math.Sign(to.Y - y);
            }
        }

        private Room Farthest(Room start)
        {
            // Breadth-first search over Links dequeues rooms in order of link distance from start,
            // so the last one dequeued is among the farthest; on a chain A-B-C started from A,
            // that is C.
            var distance = new Dictionary<Room, int> { { start, 0 } };
            var queue = new Queue<Room>();
            queue.Enqueue(start);
            Room last = start;
            while (queue.Count > 0)
            {
                last = queue.Dequeue();
                foreach (var link in last.Links.Where(r => !distance.ContainsKey(r)))
                {
                    distance[link] = distance[last] + 1;
                    queue.Enqueue(link);
                }
            }
            return last;
        }

        public Tile GetTile(int x, int y)
        {
            // Coordinates outside the grid give a fresh out-of-bounds tile instead of throwing.
            if (x < 0 || y < 0 || x >= TileWidth || y >= TileHeight)
                return new TileOutOfBounds();
            return Tiles[x, y];
        }

        public void AddMobile(Mobile mob)
        {
            Mobiles[mob.ID] = mob;
            mob.World = this;
        }

        public void RemoveMobile(Mobile mob)
        {
            Mobile held;
            // The entry is removed only when it holds this very object, so another mobile under
            // the same ID stays; World is cleared either way.
            if (Mobiles.TryGetValue(mob.ID, out held) && held == mob)
                Mobiles.Remove(mob.ID);
            mob.World = null;
        }

        public Mobile MobileAt(int x, int y)
        {
            return Mobiles.Values.FirstOrDefault(m => m.X == x && m.Y == y);
        }

        /// <summary>
        /// The mobile that stands at x, y, or null.
        /// </summary>
        public object CheckCanMove(int x, int y)
        {
            return MobileAt(x, y);
        }

        /// <summary>
        /// The camera follows mob.
        /// </summary>
        public void Track(Mobile mob)
        {
            Renderer.Camera.Target = mob;
        }

        public static POINT Offset(Direction dir)
        {
            switch (dir)
            {
                case Direction.Down: return new POINT(0, 1);
                case Direction.Up: return new POINT(0, -1);
                case Direction.Left: return new POINT(-1, 0);
                case Direction.Right: return new POINT(1, 0);
                case Direction.DownLeft: return new POINT(-1, 1);
                case Direction.DownRight: return new POINT(1, 1);
                case Direction.UpLeft: return new POINT(-1, -1);
                default: return new POINT(1, -1);
            }
        }

        /// <summary>
        /// Step the player one tile; returns what is in the way, or null once moved.
        /// </summary>
        public object MovePlayer(Direction dir)
        {
            var mob = Engine.Player.Mobile;
            var offset = Offset(dir);
            return mob.MoveTo(mob.X + offset.X, mob.Y + offset.Y);
        }

        /// <summary>
        /// Whether nothing but walkable tiles lies on the line between a and b.
        /// </summary>
        public bool CheckLos(POINT a, POINT b)
        {
            // This is Bresenham's line from a to b. Only the tiles strictly between the two points
            // are tested, so the endpoints themselves may be unwalkable, and a equal to b gives
            // true.
            int dx = Math.Abs(b.X - a.X), dy = -Math.Abs(b.Y - a.Y);
            int sx = Math.Sign(b.X - a.X), sy = Math.Sign(b.Y - a.Y);
            int err = dx + dy;
            int x = a.X, y = a.Y;
            while (x != b.X || y != b.Y)
            {
                int e2 = 2 * err;
                if (e2 >= dy)
                {
                    err += dy;
                    x += sx;
                }
                if (e2 <= dx)
                {
                    err += dx;
                    y += sy;
                }
                if ((x != b.X || y != b.Y) && !GetTile(x, y).Walkable)
                    return false;
            }
            return true;
        }

        public double DistanceToPlayer(Mobile mob)
        {
            var player = Engine.Player.Mobile;
            return Engine.Dist(mob.X, mob.Y, player.X, player.Y);
        }

        /// <summary>
        /// Whether the player is within maxDist steps (diagonals included) of mob.
        /// </summary>
        public bool InRangeOfPlayer(Mobile mob, int maxDist)
        {
            var player = Engine.Player.Mobile;
            // This is Chebyshev distance, so a mob at 0,0 and the player at 3,2 are 3 steps apart.
            return Math.Max(Math.Abs(mob.X - player.X), Math.Abs(mob.Y - player.Y)) <= maxDist;
        }

        public Cell GetPathingCell(int x, int y, bool homeCell)
        {
            // A cell is open when its tile is walkable and no mobile stands there; with homeCell,
            // a mobile on the cell does not block it.
            return new Cell(x, y, GetTile(x, y).Walkable && (homeCell || MobileAt(x, y) == null));
        }

        public void MobileDied(Mobile mob, Mobile source)
        {
            if (OnMobileDeath != null)
                OnMobileDeath(mob, source);
        }

        public void CleanUp()
        {
            OnMobileDeath = null;
            Renderer.CleanUp();
        }

        /// <summary>
        /// The level as the save stores it.
        /// </summary>
        public Dictionary<string, object> SaveData
        {
            get
            {
                // Tiles are flattened row by row, one byte each, at index y * TileWidth + x, so
                // tile 3,2 on a 40-wide floor is byte 83.
                var tiles = new byte[TileWidth * TileHeight];
                for (int y = 0; y < TileHeight; y++)
                    for (int x = 0; x < TileWidth; x++)
                        tiles[y * TileWidth + x] = (byte)Tiles[x, y].Type;
                var mobiles = new Dictionary<int, object>();
                foreach (var mob in Mobiles.Values)
                {
                    // Each mobile saves itself before its SaveData is read, and its data is stored
                    // under its ID.
                    mob.Save();
                    mobiles[mob.ID] = mob.SaveData;
                }
                return new Dictionary<string, object>
                {
                    { "Number", Number },
                    { "RoomSize", RoomSize },
                    { "Width", Width },
                    { "Height", Height },
                    { "MaxHazard", MaxHazard },
                    { "Tiles", tiles },
                    { "StairsUpX", StairsUp.X },
                    { "StairsUpY", StairsUp.Y },
                    { "StairsDownX", StairsDown.X },
                    { "StairsDownY", StairsDown.Y },
                    { "Mobiles", mobiles },
                };
            }
        }

        public static Level Load(Dictionary<string, object> data)
        {
            // These casts need the types SaveData wrote: ints, a byte array, and a dictionary of
            // mobile data keyed by int ID.
            var level = new Level((int)data["Number"], (int)data["RoomSize"], (int)data["Width"], (int)data["Height"]);
            level.MaxHazard = (int)data["MaxHazard"];
            var tiles = (byte[])data["Tiles"];
            for (int y = 0; y < level.TileHeight; y++)
                for (int x = 0; x < level.TileWidth; x++)
                    level.Tiles[x, y].Type = (TileType)tiles[y * level.TileWidth + x];
            level.StairsUp = new POINT((int)data["StairsUpX"], (int)data["StairsUpY"]);
            level.StairsDown = new POINT((int)data["StairsDownX"], (int)data["StairsDownY"]);
            var mobiles = (Dictionary<int, object>)data["Mobiles"];
            foreach (var pair in mobiles)
            {
                var mobData = (Dictionary<string, object>)pair.Value;
                // Each mobile is rebuilt from its saved name and position with its old ID, then
                // given the rest of its data.
                var mob = Mobile.SpawnByName((string)mobData["MobileName"], (int)mobData["X"], (int)mobData["Y"], pair.Key);
                mob.Load(mobData);
                level.AddMobile(mob);
            }
            // Poison sources are linked in a second pass, once every mobile is in Mobiles, so a
            // source stored later in the dictionary is still found; an ID not on this floor leaves
            // PoisonSource unset.
            foreach (var mob in level.Mobiles.Values)
            {
                Mobile source;
                if (level.Mobiles.TryGetValue((int)mob.SaveData["PoisonSourceID"], out source))
                    mob.PoisonSource = source;
            }
            return level;
        }
    }
}
