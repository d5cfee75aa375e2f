/*
 * Builds one dungeon floor inside a Level from a seed. It lays out a path of cells, turns each
 * cell into a room or corridor, connects neighbouring rooms, merges and places doors, then fills,
 * decorates and populates the rooms with mobs. Generate runs these phases in a fixed order, and
 * the Data entries it writes early on (royal chest, shop and king cells) are read later by
 * CreateRoom and SpawnMobs. Room objects are built with a reference to this generator, whose
 * public Random, Data, ReservedTiles and DoorLocations members expose shared state for the build.
 * Version-specific tables and door-merge rules are chosen once in the constructor from
 * Engine.GeneratorVersion, so a seed reproduces a layout only under the same generator version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.IO;
using Galsavel.Framework.Networking;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Random;
using MidBoss.Entities;

namespace MidBoss.Environments
{
    /// <summary>
    /// Holds the state of a build; Data, reserved tiles and door locations are only created in the
    /// constructor, so calling Generate again on the same instance keeps whatever those collections
    /// already hold.
    /// </summary>
    public class LevelGenerator
    {
        /// <summary>
        /// Probability that each surviving door location actually gets a door; 0.9 keeps roughly
        /// nine of every ten candidate spots.
        /// </summary>
        public const double DefaultDoorChance = 0.9;

        /// <summary>
        /// Main generation stream; seeded in the constructor and seeded again from the same seed in
        /// GeneratePath.
        /// </summary>
        private MersenneTwister random;
        /// <summary>
        /// Secondary stream; within this class it is drawn from only for the extra spawns in
        /// SpawnMobs.
        /// </summary>
        private MersenneTwister ltRandom;
        /// <summary>
        /// Level seed, also handed to GridPather so the base path depends only on it and the grid
        /// size.
        /// </summary>
        private int seed;
        /// <summary>
        /// Level size in room cells; the tile map is cells times room size plus a one-tile border
        /// on each edge.
        /// </summary>
        private int cellWidth;
        private int cellHeight;
        /// <summary>
        /// Tile dimensions of the room that occupies one cell.
        /// </summary>
        private int roomWidth;
        private int roomHeight;
        /// <summary>
        /// One room per grid cell, indexed [x, y]; filled by GenerateRooms.
        /// </summary>
        private BaseRoom[,] rooms;
        /// <summary>
        /// Cell connectivity with a start (From) and exit (To) cell; stays null on a fresh
        /// generator when the grid is a single cell.
        /// </summary>
        private GridPath path;
        private Level parent;
        /// <summary>
        /// Shared blackboard holding the treasure room counter and the chosen royal chest, shop and
        /// cratefish king cells as boxed Points.
        /// </summary>
        private Dictionary<string, object> data;
        /// <summary>
        /// Tile positions the 1.1.0 merge rules try to keep; Generate adds each tile it turns into
        /// a door, and other code may add more through ReserveTile.
        /// </summary>
        private HashSet<Point> reservedTiles;
        /// <summary>
        /// Candidate door spots; being a set, adding an equal DoorLocation twice keeps a single
        /// entry.
        /// </summary>
        private HashSet<DoorLocation> doorLocations;
        /// <summary>
        /// Weighted picker over the version's special room types; TreasureRoom is taken out once
        /// the cap is reached.
        /// </summary>
        private RoomPicker roomPicker;
        /// <summary>
        /// Per-build (mob, count, special) entries built at the start of Generate; special entries
        /// are aimed at the royal chest room by SpawnMobs.
        /// </summary>
        private List<Tuple<SpawnableEntity, int, bool>> guaranteedSpawns;
        /// <summary>
        /// Version-specific (room type, weight) table loaded into roomPicker by the constructor.
        /// </summary>
        private List<Tuple<Type, double>> roomChances;

        //
        // Room Chances
        //
        private static List<Tuple<Type, double>> roomChancesV100 = new List<Tuple<Type, double>>()
        {
            new Tuple<Type, double>(typeof(Library), 0.2),
            new Tuple<Type, double>(typeof(Smithy), 0.1),
            new Tuple<Type, double>(typeof(StorageRoom), 0.3),
            new Tuple<Type, double>(typeof(TreasureRoom), 0.04),
            new Tuple<Type, double>(typeof(AltarRoom), 0.075)
        };

        /// <summary>
        /// Chance that CreateRoom consults the picker instead of making a StandardRoom under the
        /// 1.0.0 rules.
        /// </summary>
        private static double specialRoomChanceV100 = 0.45;
        /// <summary>
        /// Treasure room cap under the 1.0.0 rules.
        /// </summary>
        private static int maxTreasureRoomsV100 = 2;

        /// <summary>
        /// Same entries and weights as the 1.0.0 table with ArenaRoom added.
        /// </summary>
        private static List<Tuple<Type, double>> roomChancesV110 = new List<Tuple<Type, double>>()
        {
            new Tuple<Type, double>(typeof(Library), 0.2),
            new Tuple<Type, double>(typeof(Smithy), 0.1),
            new Tuple<Type, double>(typeof(StorageRoom), 0.3),
            new Tuple<Type, double>(typeof(TreasureRoom), 0.04),
            new Tuple<Type, double>(typeof(AltarRoom), 0.075),
            new Tuple<Type, double>(typeof(ArenaRoom), 0.055)
        };

        /// <summary>
        /// The 1.1.0 rules raise the special room chance from 0.45 to 0.5.
        /// </summary>
        private static double specialRoomChanceV110 = 0.50;
        private static int maxTreasureRoomsV110 = 2;

        /// <summary>
        /// Chance that a StandardRoom on a cell with more than one connection is swapped for a
        /// corridor in CreateRoomOrCorridor.
        /// </summary>
        private double corridorChance = 0.35;
        /// <summary>
        /// Protected, so a derived generator can change it any time before Generate places doors.
        /// </summary>
        protected double doorChance = DefaultDoorChance;

        /// <summary>
        /// Picks the version tables, sets up both random streams and the empty shared collections;
        /// no generation happens until Generate is called.
        /// </summary>
        public LevelGenerator(Level parent, int cellWidth, int cellHeight, int roomWidth, int roomHeight, int seed)
        {
            // The version is matched as a string; an unrecognised one logs an error and falls back
            // to the 1.0.0 rules instead of failing.
            switch (Engine.GeneratorVersion.ToString())
            {
                case "1.0.0":
                    roomChances = roomChancesV100;
                    _mergeDoors = MergeDoorsV100;
                    _specialRoomChance = specialRoomChanceV100;
                    _maxTreasureRooms = maxTreasureRoomsV100;
                    break;
                case "1.1.0":
                    roomChances = roomChancesV110;
                    _mergeDoors = MergeDoorsV110;
                    _specialRoomChance = specialRoomChanceV110;
                    _maxTreasureRooms = maxTreasureRoomsV110;
                    break;
                default:
                    Log.WriteLine(LogType.Error, "Invalid generator version: " + Engine.GeneratorVersion);
                    roomChances = roomChancesV100;
                    _mergeDoors = MergeDoorsV100;
                    _specialRoomChance = specialRoomChanceV100;
                    _maxTreasureRooms = maxTreasureRoomsV100;
                    break;
            }

            this.cellWidth = cellWidth;
            this.cellHeight = cellHeight;
            this.roomWidth = roomWidth;
            this.roomHeight = roomHeight;
            this.parent = parent;
            this.seed = seed;

            random = new MersenneTwister(seed);
            // Seeding from the first output of a separate twister keeps this stream apart from
            // random yet reproducible; seeding it with seed directly would make both streams
            // produce the same sequence.
            ltRandom = new MersenneTwister(new MersenneTwister(seed).Next());
            data = new Dictionary<string, object>();

            // CreateRoom casts this entry to int, so it has to exist before the first room is
            // made.
            data["treasure room count"] = 0;

            reservedTiles = new HashSet<Point>();
            doorLocations = new HashSet<DoorLocation>();

            roomPicker = new RoomPicker();
            foreach (Tuple<Type, double> pickeableRoom in roomChances)
            {
                roomPicker.Add(pickeableRoom.Item1, pickeableRoom.Item2);
            }
        }

        /// <summary>
        /// Raised once by PostGenerate at the very end of Generate, after Generate has subscribed
        /// its glitch-door handler.
        /// </summary>
        public event Action OnFinishGenerate;

        /// <summary>
        /// When false, Generate leaves the guaranteed spawn list empty, so SpawnMobs places no
        /// guaranteed mobs.
        /// </summary>
        private bool hasGuaranteedSpawns = true;

        /// <summary>
        /// Bound in the constructor to MergeDoorsV100 or MergeDoorsV110.
        /// </summary>
        protected Func<bool, bool> _mergeDoors;
        protected double _specialRoomChance;
        protected int _maxTreasureRooms;

        /// <summary>
        /// Runs one merge step under the version's rules and reports whether doorLocations changed;
        /// callers loop until it returns false.
        /// </summary>
        protected bool MergeDoors(bool centerOnly)
        {
            return _mergeDoors(centerOnly);
        }

        /// <summary>
        /// Finds the first door that can pair with a neighbour, makes one change and returns true,
        /// or returns false after a pass with no change. A Horizontal door pairs with
        /// same-orientation doors up and down its column, the other kind left and right along its
        /// row, at most four tiles away. With partners on both sides the middle door is dropped;
        /// otherwise, unless centerOnly, the pair is replaced by one door halfway between.
        /// </summary>
        protected bool MergeDoorsV100(bool centerOnly)
        {
            if (doorLocations == null || doorLocations.Count == 0)
                return false;
            // Iterates a snapshot because the set is modified; the method returns right after any
            // change, so the snapshot never goes stale while in use.
            foreach (DoorLocation door in doorLocations.ToList())
            {
                Point doorPos = door.Position;
                if (door.Horizontal)
                {
                    // Doors in the same column within four tiles; the door itself is included but
                    // the scans below skip it by starting one tile away.
                    List<DoorLocation> closeDoors = doorLocations.Where((DoorLocation d) => d.Position.X == doorPos.X && Math.Abs(d.Position.Y - doorPos.Y) < 5).ToList();
                    DoorLocation? safeDownDoor = null;
                    // The inner break only leaves the foreach, so the scan keeps going and the
                    // farthest match wins: with doors at Y+1 and Y+3, Y+3 is kept.
                    for (int y = doorPos.Y + 1; y < doorPos.Y + 5; ++y)
                    {
                        foreach (DoorLocation closeDoor in closeDoors)
                        {
                            if (closeDoor.Position.Y == y && closeDoor.Horizontal == door.Horizontal)
                            {
                                safeDownDoor = closeDoor;
                                break;
                            }
                        }
                    }
                    if (safeDownDoor != null)
                    {
                        // Each tile strictly between the two doors must be walkable and must not
                        // open into two consecutive walkable tiles on either side; any tile that
                        // fails cancels the pairing.
                        for (int y = doorPos.Y + 1; y < safeDownDoor.Value.Position.Y; ++y)
                        {
                            if (parent[doorPos.X, y].IsWalkable &&
                                !(parent[doorPos.X - 1, y].IsWalkable && parent[doorPos.X - 2, y].IsWalkable) &&
                                !(parent[doorPos.X + 1, y].IsWalkable && parent[doorPos.X + 2, y].IsWalkable))
                                continue;
                            safeDownDoor = null;
                            break;
                        }
                    }
                    DoorLocation? safeUpDoor = null;
                    // Mirror scan upward; since y decreases, the farthest door up to four tiles
                    // above wins.
                    for (int y = doorPos.Y - 1; y > doorPos.Y - 5; --y)
                    {
                        foreach (DoorLocation closeDoor in closeDoors)
                        {
                            if (closeDoor.Position.Y == y && closeDoor.Horizontal == door.Horizontal)
                            {
                                safeUpDoor = closeDoor;
                                break;
                            }
                        }
                    }
                    if (safeUpDoor != null)
                    {
                        for (int y = doorPos.Y - 1; y > safeUpDoor.Value.Position.Y; --y)
                        {
                            if (parent[doorPos.X, y].IsWalkable &&
                                !(parent[doorPos.X - 1, y].IsWalkable && parent[doorPos.X - 2, y].IsWalkable) &&
                                !(parent[doorPos.X + 1, y].IsWalkable && parent[doorPos.X + 2, y].IsWalkable))
                                continue;
                            safeUpDoor = null;
                            break;
                        }
                    }
                    // The door sits between two valid partners, so removing it alone is enough;
                    // this also happens when centerOnly is true.
                    if (safeDownDoor != null && safeUpDoor != null)
                    {
                        doorLocations.Remove(door);
                        return true;
                    }
                    // The midpoint uses integer division from the lower coordinate: door at Y=10
                    // and partner at Y=13 give Y = 10 + 3/2 = 11.
                    if (safeDownDoor != null && !centerOnly)
                    {
                        var newDoor = new DoorLocation(new Point(doorPos.X, (doorPos.Y + (safeDownDoor.Value.Position.Y - doorPos.Y) / 2)), door.Horizontal);
                        doorLocations.Remove(door);
                        doorLocations.Remove(safeDownDoor.Value);
                        doorLocations.Add(newDoor);
                        return true;
                    }
                    if (safeUpDoor != null && !centerOnly)
                    {
                        // Example: partner at Y=7 and door at Y=10 give 7 + 3/2 = 8.
                        var newDoor = new DoorLocation(new Point(doorPos.X, (safeUpDoor.Value.Position.Y + (doorPos.Y - safeUpDoor.Value.Position.Y) / 2)), door.Horizontal);
                        doorLocations.Remove(door);
                        doorLocations.Remove(safeUpDoor.Value);
                        doorLocations.Add(newDoor);
                        return true;
                    }
                }
                else
                {
                    // Other doors follow the same steps along the row, checking passage tiles
                    // above and below instead of left and right.
                    List<DoorLocation> closeDoors = doorLocations.Where((DoorLocation d) => d.Position.Y == doorPos.Y && Math.Abs(d.Position.X - doorPos.X) < 5).ToList();
                    DoorLocation? safeRightDoor = null;
                    for (int x = doorPos.X + 1; x < doorPos.X + 5; ++x)
                    {
                        foreach (DoorLocation closeDoor in closeDoors)
                        {
                            if (closeDoor.Position.X == x && closeDoor.Horizontal == door.Horizontal)
                            {
                                safeRightDoor = closeDoor;
                                break;
                            }
                        }
                    }
                    if (safeRightDoor != null)
                    {
                        for (int x = doorPos.X + 1; x < safeRightDoor.Value.Position.X; ++x)
                        {
                            if (parent[x, doorPos.Y].IsWalkable &&
                                !(parent[x, doorPos.Y - 1].IsWalkable && parent[x, doorPos.Y - 2].IsWalkable) &&
                                !(parent[x, doorPos.Y + 1].IsWalkable && parent[x, doorPos.Y + 2].IsWalkable))
                                continue;
                            safeRightDoor = null;
                            break;
                        }
                    }
                    DoorLocation? safeLeftDoor = null;
                    for (int x = doorPos.X - 1; x > doorPos.X - 5; --x)
                    {
                        foreach (DoorLocation closeDoor in closeDoors)
                        {
                            if (closeDoor.Position.X == x && closeDoor.Horizontal == door.Horizontal)
                            {
                                safeLeftDoor = closeDoor;
                                break;
                            }
                        }
                    }
                    if (safeLeftDoor != null)
                    {
                        for (int x = doorPos.X - 1; x > safeLeftDoor.Value.Position.X; --x)
                        {
                            if (parent[x, doorPos.Y].IsWalkable &&
                                !(parent[x, doorPos.Y - 1].IsWalkable && parent[x, doorPos.Y - 2].IsWalkable) &&
                                !(parent[x, doorPos.Y + 1].IsWalkable && parent[x, doorPos.Y + 2].IsWalkable))
                                continue;
                            safeLeftDoor = null;
                            break;
                        }
                    }
                    if (safeRightDoor != null && safeLeftDoor != null)
                    {
                        doorLocations.Remove(door);
                        return true;
                    }
                    if (safeRightDoor != null && !centerOnly)
                    {
                        // Example: door at X=4 and partner at X=8 give 4 + 4/2 = 6.
                        var newDoor = new DoorLocation(new Point(doorPos.X + (safeRightDoor.Value.Position.X - doorPos.X) / 2, doorPos.Y), door.Horizontal);
                        doorLocations.Remove(door);
                        doorLocations.Remove(safeRightDoor.Value);
                        doorLocations.Add(newDoor);
                        return true;
                    }
                    if (safeLeftDoor != null && !centerOnly)
                    {
                        var newDoor = new DoorLocation(new Point(safeLeftDoor.Value.Position.X + (doorPos.X - safeLeftDoor.Value.Position.X) / 2, doorPos.Y), door.Horizontal);
                        doorLocations.Remove(door);
                        doorLocations.Remove(safeLeftDoor.Value);
                        doorLocations.Add(newDoor);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same pairing search as MergeDoorsV100, but it consults IsReserved before removing
        /// anything, so when exactly one door of a pair is reserved that one is kept and the other
        /// dropped.
        /// </summary>
        protected bool MergeDoorsV110(bool centerOnly)
        {
            if (doorLocations == null || doorLocations.Count == 0)
                return false;
            foreach (DoorLocation door in doorLocations.ToList())
            {
                Point doorPos = door.Position;
                if (door.Horizontal)
                {
                    List<DoorLocation> closeDoors = doorLocations.Where((DoorLocation d) => d.Position.X == doorPos.X && Math.Abs(d.Position.Y - doorPos.Y) < 5).ToList();
                    DoorLocation? safeDownDoor = null;
                    for (int y = doorPos.Y + 1; y < doorPos.Y + 5; ++y)
                    {
                        foreach (DoorLocation closeDoor in closeDoors)
                        {
                            if (closeDoor.Position.Y == y && closeDoor.Horizontal == door.Horizontal)
                            {
                                safeDownDoor = closeDoor;
                                break;
                            }
                        }
                    }
                    if (safeDownDoor != null)
                    {
                        for (int y = doorPos.Y + 1; y < safeDownDoor.Value.Position.Y; ++y)
                        {
                            if (parent[doorPos.X, y].IsWalkable &&
                                !(parent[doorPos.X - 1, y].IsWalkable && parent[doorPos.X - 2, y].IsWalkable) &&
                                !(parent[doorPos.X + 1, y].IsWalkable && parent[doorPos.X + 2, y].IsWalkable))
                                continue;
                            safeDownDoor = null;
                            break;
                        }
                    }
                    DoorLocation? safeUpDoor = null;
                    for (int y = doorPos.Y - 1; y > doorPos.Y - 5; --y)
                    {
                        foreach (DoorLocation closeDoor in closeDoors)
                        {
                            if (closeDoor.Position.Y == y && closeDoor.Horizontal == door.Horizontal)
                            {
                                safeUpDoor = closeDoor;
                                break;
                            }
                        }
                    }
                    if (safeUpDoor != null)
                    {
                        for (int y = doorPos.Y - 1; y > safeUpDoor.Value.Position.Y; --y)
                        {
                            if (parent[doorPos.X, y].IsWalkable &&
                                !(parent[doorPos.X - 1, y].IsWalkable && parent[doorPos.X - 2, y].IsWalkable) &&
                                !(parent[doorPos.X + 1, y].IsWalkable && parent[doorPos.X + 2, y].IsWalkable))
                                continue;
                            safeUpDoor = null;
                            break;
                        }
                    }
                    if (safeDownDoor != null && safeUpDoor != null)
                    {
                        // Middle door not reserved: drop it exactly as under the 1.0.0 rules.
                        if (!IsReserved(door.Position))
                        {
                            doorLocations.Remove(door);
                            return true;
                        }
                        else
                        {
                            // Middle door reserved: drop whichever outer partners are unreserved.
                            // If both are reserved as well nothing changes, and the scan moves to
                            // the next door without trying the pair merge for this one.
                            bool changed = false;
                            if (!IsReserved(safeUpDoor.Value.Position))
                            {
                                doorLocations.Remove(safeUpDoor.Value);
                                changed = true;
                            }
                            if (!IsReserved(safeDownDoor.Value.Position))
                            {
                                doorLocations.Remove(safeDownDoor.Value);
                                changed = true;
                            }
                            if (changed)
                                return true;
                            continue;
                        }
                    }
                    if (safeDownDoor != null && !centerOnly)
                    {
                        // Exactly one door of the pair reserved: keep it and drop the other. When
                        // both or neither are reserved, the pair is merged at the midpoint below.
                        if (IsReserved(door.Position) && !IsReserved(safeDownDoor.Value.Position))
                        {
                            doorLocations.Remove(safeDownDoor.Value);
                            return true;
                        }
                        else if (!IsReserved(door.Position) && IsReserved(safeDownDoor.Value.Position))
                        {
                            doorLocations.Remove(door);
                            return true;
                        }
                        var newDoor = new DoorLocation(new Point(doorPos.X, (doorPos.Y + (safeDownDoor.Value.Position.Y - doorPos.Y) / 2)), door.Horizontal);
                        doorLocations.Remove(door);
                        doorLocations.Remove(safeDownDoor.Value);
                        doorLocations.Add(newDoor);
                        return true;
                    }
                    if (safeUpDoor != null && !centerOnly)
                    {
                        if (IsReserved(door.Position) && !IsReserved(safeUpDoor.Value.Position))
                        {
                            doorLocations.Remove(safeUpDoor.Value);
                            return true;
                        }
                        else if (!IsReserved(door.Position) && IsReserved(safeUpDoor.Value.Position))
                        {
                            doorLocations.Remove(door);
                            return true;
                        }
                        var newDoor = new DoorLocation(new Point(doorPos.X, (safeUpDoor.Value.Position.Y + (doorPos.Y - safeUpDoor.Value.Position.Y) / 2)), door.Horizontal);
                        doorLocations.Remove(door);
                        doorLocations.Remove(safeUpDoor.Value);
                        doorLocations.Add(newDoor);
                        return true;
                    }
                }
                else
                {
                    List<DoorLocation> closeDoors = doorLocations.Where((DoorLocation d) => d.Position.Y == doorPos.Y && Math.Abs(d.Position.X - doorPos.X) < 5).ToList();
                    DoorLocation? safeRightDoor = null;
                    for (int x = doorPos.X + 1; x < doorPos.X + 5; ++x)
                    {
                        foreach (DoorLocation closeDoor in closeDoors)
                        {
                            if (closeDoor.Position.X == x && closeDoor.Horizontal == door.Horizontal)
                            {
                                safeRightDoor = closeDoor;
                                break;
                            }
                        }
                    }
                    if (safeRightDoor != null)
                    {
                        for (int x = doorPos.X + 1; x < safeRightDoor.Value.Position.X; ++x)
                        {
                            if (parent[x, doorPos.Y].IsWalkable &&
                                !(parent[x, doorPos.Y - 1].IsWalkable && parent[x, doorPos.Y - 2].IsWalkable) &&
                                !(parent[x, doorPos.Y + 1].IsWalkable && parent[x, doorPos.Y + 2].IsWalkable))
                                continue;
                            safeRightDoor = null;
                            break;
                        }
                    }
                    DoorLocation? safeLeftDoor = null;
                    for (int x = doorPos.X - 1; x > doorPos.X - 5; --x)
                    {
                        foreach (DoorLocation closeDoor in closeDoors)
                        {
                            if (closeDoor.Position.X == x && closeDoor.Horizontal == door.Horizontal)
                            {
                                safeLeftDoor = closeDoor;
                                break;
                            }
                        }
                    }
                    if (safeLeftDoor != null)
                    {
                        for (int x = doorPos.X - 1; x > safeLeftDoor.Value.Position.X; --x)
                        {
                            if (parent[x, doorPos.Y].IsWalkable &&
                                !(parent[x, doorPos.Y - 1].IsWalkable && parent[x, doorPos.Y - 2].IsWalkable) &&
                                !(parent[x, doorPos.Y + 1].IsWalkable && parent[x, doorPos.Y + 2].IsWalkable))
                                continue;
                            safeLeftDoor = null;
                            break;
                        }
                    }
                    // Row-direction counterpart of the three-door case above, with the same
                    // reserved-tile preferences.
                    if (safeRightDoor != null && safeLeftDoor != null)
                    {
                        if (!IsReserved(door.Position))
                        {
                            doorLocations.Remove(door);
                            return true;
                        }
                        else
                        {
                            bool changed = false;
                            if (!IsReserved(safeLeftDoor.Value.Position))
                            {
                                doorLocations.Remove(safeLeftDoor.Value);
                                changed = true;
                            }
                            if (!IsReserved(safeRightDoor.Value.Position))
                            {
                                doorLocations.Remove(safeRightDoor.Value);
                                changed = true;
                            }
                            if (changed)
                                return true;
                            continue;
                        }
                    }
                    if (safeRightDoor != null && !centerOnly)
                    {
                        if (IsReserved(door.Position) && !IsReserved(safeRightDoor.Value.Position))
                        {
                            doorLocations.Remove(safeRightDoor.Value);
                            return true;
                        }
                        else if (!IsReserved(door.Position) && IsReserved(safeRightDoor.Value.Position))
                        {
                            doorLocations.Remove(door);
                            return true;
                        }
                        var newDoor = new DoorLocation(new Point(doorPos.X + (safeRightDoor.Value.Position.X - doorPos.X) / 2, doorPos.Y), door.Horizontal);
                        doorLocations.Remove(door);
                        doorLocations.Remove(safeRightDoor.Value);
                        doorLocations.Add(newDoor);
                        return true;
                    }
                    if (safeLeftDoor != null && !centerOnly)
                    {
                        if (IsReserved(door.Position) && !IsReserved(safeLeftDoor.Value.Position))
                        {
                            doorLocations.Remove(safeLeftDoor.Value);
                            return true;
                        }
                        else if (!IsReserved(door.Position) && IsReserved(safeLeftDoor.Value.Position))
                        {
                            doorLocations.Remove(door);
                            return true;
                        }
                        var newDoor = new DoorLocation(new Point(safeLeftDoor.Value.Position.X + (doorPos.X - safeLeftDoor.Value.Position.X) / 2, doorPos.Y), door.Horizontal);
                        doorLocations.Remove(door);
                        doorLocations.Remove(safeLeftDoor.Value);
                        doorLocations.Add(newDoor);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A tile that is already reserved stays a single entry.
        /// </summary>
        public void ReserveTile(Point position)
        {
            reservedTiles.Add(position);
        }

        /// <summary>
        /// Removing a tile that was never reserved changes nothing.
        /// </summary>
        public void UnreserveTile(Point position)
        {
            reservedTiles.Remove(position);
        }

        /// <summary>
        /// MergeDoorsV110 calls this, so an override changes which doors merging may drop.
        /// </summary>
        public virtual bool IsReserved(Point position)
        {
            return reservedTiles.Contains(position);
        }

        /// <summary>
        /// Builds the cell path from the seed, optionally starting at from, then adds extra random
        /// connections between cells. The count is the average grid side plus or minus an eighth of
        /// it: a 10x6 grid averages 8, 8/8 = 1, and Next(-1, 2) gives -1, 0 or 1 because the upper
        /// bound is exclusive, so 7 to 9 connections.
        /// </summary>
        protected virtual GridPath GeneratePath(Point? from = null)
        {
            GridPath path = GridPather.GetPath(cellWidth, cellHeight, seed, from);
            int averageSize = (cellWidth + cellHeight) / 2;
            // Seeding again discards anything drawn earlier in Generate, such as the
            // guaranteed-spawn coin flips, so every later draw depends on the seed alone. The
            // local path shadows the field, which Generate assigns from the return value.
            random = new MersenneTwister(seed);
            path.AddRandomConnections(averageSize + random.Next(-averageSize / 8, averageSize / 8 + 1), random, true);

            return path;
        }

        /// <summary>
        /// Version-selected value read by CreateRoom.
        /// </summary>
        private double specialRoomChance
        {
            get
            {
                return _specialRoomChance;
            }
        }

        private int maxTreasureRooms
        {
            get
            {
                return _maxTreasureRooms;
            }
        }

        /// <summary>
        /// Creates and generates a room for each cell of path.Grid and returns the largest
        /// straight-line distance in cells from the start cell; Generate uses it as room hazard.
        /// Example: start at (0,0) and farthest cell at (3,4) give 5.
        /// </summary>
        protected virtual float GenerateRooms()
        {
            float maxDist = 0f;
            foreach (GridCell cell in path.Grid)
            {
                BaseRoom cellRoom;

                // The start cell on floor 0 gets a plain room instead of stairs; any other start
                // cell and every exit cell get a StairsRoom, flagged by whether it is the exit.
                if (cell == path.From || cell == path.To)
                {
                    if ((cell == path.From) && parent.Floor == 0)
                        cellRoom = new StandardRoom(parent, this, cell.X, cell.Y, true, true);
                    else
                        cellRoom = new StairsRoom(parent, this, cell.X, cell.Y, cell == path.To);
                }
                else if (cell.Connections.Count == 1)
                {
                    // Dead-end cells never become corridors, but still pass through the special
                    // cell overrides inside CreateRoom.
                    cellRoom = CreateRoom(cell.X, cell.Y);
                }
                else
                {
                    cellRoom = CreateRoomOrCorridor(cell.X, cell.Y);
                }

                rooms[cell.X, cell.Y] = cellRoom;

                // Each room generates as soon as it is created, before its neighbours exist;
                // connections come later in Generate.
                cellRoom.Generate();

                maxDist = Math.Max(maxDist, (new Vector2(cell.X, cell.Y) - new Vector2(path.From.X, path.From.Y)).Length());
            }
            return maxDist;
        }

        /// <summary>
        /// Runs the build in order: guaranteed spawn list, path, tiles, special cell choices,
        /// rooms, connections, door merge and placement, hazard and content, decoration, mobs,
        /// stairs, tint, finalisation, then the OnFinishGenerate handlers. Special cells have to be
        /// chosen before GenerateRooms because CreateRoom reads them from Data.
        /// </summary>
        public virtual void Generate(Point? from = null)
        {
            guaranteedSpawns = new List<Tuple<SpawnableEntity, int, bool>>();
            if (HasGuaranteedSpawns)
                foreach (SpawnableEntity mob in Spawner.SpawnableEntities.Values)
                {
                    // Eligible mobs are non-special, have Hazard above 2, and Hazard - 1 lies
                    // between BaseHazard and BaseHazard + 2, so hazardOffset below is always 0, 1
                    // or 2.
                    if (!mob.Special && mob.Hazard > 2 && mob.Hazard - 1 >= parent.BaseHazard && mob.Hazard - 1 < parent.BaseHazard + 3)
                    {
                        //These often carry higher base hazard potential compared to their real hazard level.
                        //Additionally, the player is likely to be closer (i.e. more susceptible to being hit)
                        //by these creatures initially. Therefore, the base hazards for these creatures are
                        //offset by upwards of 2-3.
                        int hazardOffset = mob.Hazard - 1 - parent.BaseHazard;
                        switch (hazardOffset)
                        {
                            // Offsets 0 and 1: about one mob per ten cells, minus the offset, at
                            // least one. Example: a 6x5 grid has 30 cells, 30/10 = 3, and offset 1
                            // leaves 2.
                            default:
                                int count = (CellWidth * CellHeight) / 10;
                                count -= hazardOffset;
                                count = Math.Max(1, count); 
                                guaranteedSpawns.Add(new Tuple<SpawnableEntity, int, bool>(mob, count, false));
                                break;
                            case 2:
                                // This draw is thrown away; all draws here come from the
                                // constructor-seeded stream, which GeneratePath later seeds again.
                                Random.NextDouble();

                                // Offset 2: a Zombie is always added once, not special; any other
                                // mob needs at least 25 cells and a won coin flip, and is then
                                // added once flagged special. Because && binds tighter than ||,
                                // the Zombie test alone is enough.
                                if (mob.Type == typeof(Zombie) || CellWidth * CellHeight / 25 >= 1 && Random.NextDouble() < 0.5)
                                    guaranteedSpawns.Add(new Tuple<SpawnableEntity, int, bool>(mob, 1, mob.Type != typeof(Zombie)));
                                break;
                        }
                    }
                }
            // A 1x1 grid gets no path, so it has no connections and no special cells.
            if (CellWidth > 1 || CellHeight > 1)
                path = GeneratePath(from);
            // Two extra tiles per axis leave a one-tile border around the room grid.
            parent.CreateTiles(CellWidth * RoomWidth + 2, CellHeight * RoomHeight + 2);
            rooms = new BaseRoom[CellWidth, CellHeight];
            if (path != null)
            {

                // Despite the name this is the smallest connection count among cells other than
                // start and exit, so the chosen cell is one of the least connected. FirstOrDefault
                // yields 0 when no such cell exists, and the == 0 test below then accepts any
                // cell.
                int maxConnections = path.Grid.Cast<GridCell>().Where(c => c != path.From && c != path.To).OrderBy(c => c.Connections.Count)
                    .Select(c => c.Connections.Count).FirstOrDefault();
                int attempts = 0;
                int maxAttempts = 100;
                // Up to 100 random tries; if all fail, Data gets no royal chest entry and the
                // floor has no royal chest cell.
                while (!Data.ContainsKey("royal chest position") && attempts < maxAttempts)
                {
                    attempts++;
                    Point point = new Point(Random.Next(CellWidth), Random.Next(CellHeight));
                    if (point.X == path.From.X && point.Y == path.From.Y  || point.X == path.To.X && point.Y == path.To.Y)
                        continue;
                    if (path.Grid[point.X, point.Y].Connections.Count <= maxConnections || maxConnections == 0)
                    {
                        Data["royal chest position"] = point;
                        Console.WriteLine("Royal chest on floor " + parent.Floor);
                    }
                }
                if (parent.CanSpawnShop)
                {
                    // (-1, -1) lies outside the grid, so with no royal chest chosen the exclusion
                    // never matches a cell.
                    Point royalPos = new Point(-1, -1);
                    if (Data.ContainsKey("royal chest position"))
                        royalPos = (Point) Data["royal chest position"];

                    // Recomputed without the royal chest cell, so the shop goes to the
                    // least-connected cell that remains.
                    maxConnections = path.Grid.Cast<GridCell>().Where(c => c != path.From && c != path.To && (c.X != royalPos.X || c.Y != royalPos.Y)).OrderBy(c => c.Connections.Count)
                        .Select(c => c.Connections.Count).FirstOrDefault();
                    attempts = 0;
                    maxAttempts = 300;
                    // Up to 300 tries; landing on the royal chest cell is rejected and the loop
                    // draws again.
                    while (!Data.ContainsKey("shop position") && attempts < maxAttempts)
                    {
                        attempts++;
                        Point point = new Point(Random.Next(CellWidth), Random.Next(CellHeight));
                        if (point.X == path.From.X && point.Y == path.From.Y || point.X == path.To.X && point.Y == path.To.Y)
                            continue;
                        if (path.Grid[point.X, point.Y].Connections.Count <= maxConnections || maxConnections == 0)
                        {
                            if (point != royalPos)
                            {
                                Data["shop position"] = point;
                                Console.WriteLine("Shop on floor " + parent.Floor + " at " + point);
                            }
                        }
                    }
                }
                // Same search a third time, excluding both the royal chest and shop cells.
                if (parent.CanSpawnKing)
                {
                    Point royalPos = new Point(-1, -1);
                    if (Data.ContainsKey("royal chest position"))
                        royalPos = (Point)Data["royal chest position"];
                    Point shopPos = new Point(-1, -1);
                    if (Data.ContainsKey("shop position"))
                        shopPos = (Point)Data["shop position"];

                    maxConnections = path.Grid.Cast<GridCell>().Where(c => c != path.From && c != path.To && (c.X != royalPos.X || c.Y != royalPos.Y) && (c.X != shopPos.X || c.Y != shopPos.Y)).OrderBy(c => c.Connections.Count)
                        .Select(c => c.Connections.Count).FirstOrDefault();
                    attempts = 0;
                    maxAttempts = 300;
                    while (!Data.ContainsKey("cratefish king position") && attempts < maxAttempts)
                    {
                        attempts++;
                        Point point = new Point(Random.Next(CellWidth), Random.Next(CellHeight));
                        if (point.X == path.From.X && point.Y == path.From.Y || point.X == path.To.X && point.Y == path.To.Y)
                            continue;
                        if (path.Grid[point.X, point.Y].Connections.Count <= maxConnections || maxConnections == 0)
                        {
                            if (point != royalPos && point != shopPos)
                            {
                                Data["cratefish king position"] = point;
                                Console.WriteLine("Cratefish King on floor " + parent.Floor + " at " + point);
                            }
                        }
                    }
                }
            }
            // Rooms are created only now because CreateRoom(BaseRoom) reads the special cells
            // stored above.
            float maxDist = GenerateRooms();
            if (path != null)
            {
                // Only east and south links are followed, so each link between two rooms is
                // handled from one side only.
                foreach (BaseRoom room in rooms)
                {
                    var conn = path.Grid[room.X, room.Y].Connections;
                    if (conn.Contains(CellConnection.East))
                    {
                        ConnectRooms(room, rooms[room.X + 1, room.Y]);
                    }
                    if (conn.Contains(CellConnection.South))
                    {
                        ConnectRooms(room, rooms[room.X, room.Y + 1]);
                    }
                }
            }
            // Every room is connected before any of them runs ConnectedToNeighbors, and all of
            // that finishes before any room adds doors.
            foreach (BaseRoom room in rooms)
            {
                room.ConnectedToNeighbors();
            }
            foreach (BaseRoom room in rooms)
            {
                room.AddDoors();
            }
            // Centre-only passes first drop doors squeezed between two others, then pairwise
            // merges run until nothing changes; each call makes at most one change, hence the
            // loops.
            while (MergeDoors(true)) { }
            while (MergeDoors(false)) { }
            
            if (doorLocations != null)
            {
                foreach (DoorLocation loc in doorLocations)
                {
                    // Each location is skipped with probability 1 - doorChance.
                    if (Random.NextDouble() >= doorChance)
                    {
                        continue;
                    }
                    Point p = loc.Position;
                    if (loc.Horizontal)
                    {
                        // A Horizontal door needs Floor or Wall tiles to its left and right, which
                        // become wood frame tiles, and its own tile must be Floor.
                        if (parent[p.X - 1, p.Y].Type != TileType.Floor && parent[p.X - 1, p.Y].Type != TileType.Wall)
                            continue;
                        if (parent[p.X + 1, p.Y].Type != TileType.Floor && parent[p.X + 1, p.Y].Type != TileType.Wall)
                            continue;
                        //Avoid doors spawning on stairway spawns.
                        if (parent[p.X, p.Y].Type != TileType.Floor)
                            continue;
                        parent[p.X - 1, p.Y] = new Tile(Level.TileID.Wood);
                        parent[p.X + 1, p.Y] = new Tile(Level.TileID.Wood);
                        parent[p.X, p.Y] = new Tile(Level.TileID.Door);
                        // Reserves the door tile so IsReserved reports it from here on.
                        ReserveTile(p);
                        IEntity door = Spawner.SpawnEntity("Door", parent, p.X, p.Y);
                        door.Direction = Direction.DownLeft;
                    }
                    else
                    {
                        // Other doors use the tiles above and below as frame and face DownRight
                        // instead.
                        if (parent[p.X, p.Y - 1].Type != TileType.Floor && parent[p.X, p.Y - 1].Type != TileType.Wall)
                            continue;
                        if (parent[p.X, p.Y + 1].Type != TileType.Floor && parent[p.X, p.Y + 1].Type != TileType.Wall)
                            continue;
                        //Avoid doors spawning on stairway spawns.
                        if (parent[p.X, p.Y].Type != TileType.Floor)
                            continue;
                        parent[p.X, p.Y - 1] = new Tile(Level.TileID.Wood);
                        parent[p.X, p.Y + 1] = new Tile(Level.TileID.Wood);
                        parent[p.X, p.Y] = new Tile(Level.TileID.Door);
                        ReserveTile(p);
                        IEntity door = Spawner.SpawnEntity("Door", parent, p.X, p.Y);
                        door.Direction = Direction.DownRight;
                    }
                }
            }
            // Each room gets the same value: the farthest cell distance, or the floor's base
            // hazard when that distance is 0, as on a 1x1 grid. Content is created right after
            // each room's hazard is set.
            foreach (BaseRoom room in rooms)
            {
                if (maxDist == 0)
                    room.SetHazard(parent.BaseHazard);
                else
                    room.SetHazard(maxDist);
                room.CreateContent();
            }

            // Decoration starts only after every room has its content.
            foreach (BaseRoom room in rooms)
            {
                room.Decorate();
            }
            SpawnMobs(maxDist);
            if (path != null)
            {
                // Stairs are taken from the start and exit rooms only when they are StairsRooms,
                // so the plain start room on floor 0 sets no up stairs.
                if (rooms[path.From.X, path.From.Y] is StairsRoom)
                    parent.StairsUp = ((StairsRoom) rooms[path.From.X, path.From.Y]).Stairs;
                if (rooms[path.To.X, path.To.Y] is StairsRoom)
                    parent.StairsDown = ((StairsRoom) rooms[path.To.X, path.To.Y]).Stairs;
            }
            // Each colour channel lands in [0.75, 1): 0.75 plus a random fraction of 0.25.
            float mLoff = 0.25f;
            float otMLoff = 1f - mLoff;
            parent.Color = new Color(
                otMLoff + (float)random.NextDouble() * mLoff,
                otMLoff + (float)random.NextDouble() * mLoff,
                otMLoff + (float)random.NextDouble() * mLoff
            );
            foreach (BaseRoom room in rooms)
            {
                room.FinalizeRoom();
            }

            // This handler is attached on every Generate call and runs through PostGenerate. It
            // acts on one floor per seed, floor = seed % 6 + 1: seed 14 gives 14 % 6 = 2, so floor
            // 3, for a non-negative seed.
            OnFinishGenerate += delegate
                {
                    if (Engine.Seed % 6 + 1 != Parent.Floor)
                        return;
                    HashSet<Point> validGlitchSpawnpoints = new HashSet<Point>();
                    // Column scan over the whole width but only the top room row: a wall with
                    // floor below and walls left and right. The break stops each column at its
                    // first match, so each column yields at most one candidate.
                    for (int x = 1; x < Parent.TileWidth - 1; x++)
                        for (int y = 1; y < RoomHeight - 1; y++)
                            if (Parent[x, y].Type == TileType.Wall && Parent[x, y + 1].Type == TileType.Floor && Parent[x + 1, y].Type == TileType.Wall &&
                                Parent[x - 1, y].Type == TileType.Wall)
                            {
                                validGlitchSpawnpoints.Add(new Point(x, y));
                                break;
                            }
                    // Row scan over the whole height but only the first room column: a wall with
                    // floor to its right and walls above and below, at most one per row.
                    for (int y = 1; y < Parent.TileHeight - 1; y++)
                        for (int x = 1; x < RoomWidth - 1; x++)
                            if (Parent[x, y].Type == TileType.Wall && Parent[x + 1, y].Type == TileType.Floor && Parent[x, y + 1].Type == TileType.Wall &&
                                Parent[x, y - 1].Type == TileType.Wall)
                            {
                                validGlitchSpawnpoints.Add(new Point(x, y));
                                break;
                            }
                    // With no matching wall tile, no glitch door is placed.
                    if (validGlitchSpawnpoints.Count > 0)
                    {
                        // A separate Xorshift on the engine seed picks the spot, so no draws are
                        // taken from the level's streams.
                        var r = new Xorshift(Engine.Seed);
                        Point spawnoint = validGlitchSpawnpoints.ElementAt(r.Next(validGlitchSpawnpoints.Count));
                        Log.WriteLine("Deploying glitch at " + spawnoint.X + ", " + spawnoint.Y);
                        Parent[spawnoint.X, spawnoint.Y] = new Tile(Level.TileID.Door, false);
                        IEntity door = Spawner.SpawnEntity(typeof(GlitchDoor), Parent, spawnoint.X, spawnoint.Y);
                        // Faces DownRight when the tile to its right is walkable, otherwise
                        // DownLeft.
                        if (Parent[door.X + 1, door.Y].IsWalkable)
                        {
                            door.Direction = Direction.DownRight;
                        }
                        else
                        {
                            door.Direction = Direction.DownLeft;
                        }
                    }
                };

            PostGenerate();
        }

        /// <summary>
        /// Raises OnFinishGenerate if anything subscribed; an override that skips this base call
        /// leaves those handlers, including the glitch door, unrun.
        /// </summary>
        protected virtual void PostGenerate()
        {
            if (OnFinishGenerate != null) OnFinishGenerate();
        }

        /// <summary>
        /// With guaranteed spawns on, places each listed mob into rooms before the normal per-room
        /// spawns. Candidates exclude shops and the start and exit rooms, and a room takes at most
        /// one guaranteed mob.
        /// </summary>
        protected virtual void SpawnMobs(float maxDist)
        {
            if (Engine.GuaranteedSpawns)
            {
                List<BaseRoom> rcs = Rooms.Cast<BaseRoom>().OrderBy(r => r.Hazard).Where(r => !(r is Shop)).ToList();
                if (path != null)
                {
                    rcs.Remove(rooms[path.To.X, path.To.Y]);
                    rcs.Remove(rooms[path.From.X, path.From.Y]);
                }
                // Mobs go from lowest to highest hazard, and rooms start from lowest hazard as
                // well.
                List<Tuple<SpawnableEntity, int, bool>> gs = guaranteedSpawns.OrderBy(e => e.Item1.Hazard).ToList();
                for (int i = 0; i < gs.Count; i++)
                {
                    SpawnableEntity e = gs[i].Item1;
                    int count = gs[i].Item2;
                    bool specialRoom = gs[i].Item3;
                    int spawnedCount = 0;
                    // For the last, most hazardous mob the room list is reversed in place, so the
                    // highest-hazard rooms are tried first.
                    if (i == gs.Count - 1)
                        rcs.Reverse();
                    // Special entries go to the royal chest room when one exists and otherwise
                    // fall through to normal placement. That room's hazard drops by the mob's
                    // hazard, floored at zero.
                    if (specialRoom && Data.ContainsKey("royal chest position"))
                    {
                        Point p = (Point) Data["royal chest position"];
                        BaseRoom room = Rooms[p.X, p.Y];
                        IEntity spawn = room.SpawnEntity(e);
                        // A failed spawn just skips this entry.
                        if (spawn == null) continue;
                        Log.WriteLine("Spawned guaranteed " + e.Name + " on floor " + parent.Floor);
                        room.SetHazard(Math.Max(0, room.Hazard - e.Hazard));
                        continue;
                    }

                    // Each pass takes the first remaining room whose hazard is at most the mob's
                    // and tries up to 10 spawns there; a room that fails all 10 stays listed and
                    // the scan moves on. Example: a mob of hazard 4 with rooms of hazard 1, 3 and
                    // 5 fills the hazard-1 room first, then the hazard-3 one; the hazard-5 room
                    // never qualifies.
                    while (spawnedCount < count && rcs.Count > 0)
                    {
                        IEntity spawn = null;
                        foreach (BaseRoom r in rcs.SafeEnumerate())
                        {
                            if (r.Hazard <= e.Hazard)
                            {
                                for (int j = 0; spawn == null && j < 10; j++) //try 10 times
                                    spawn = r.SpawnEntity(e);

                                if (spawn != null)
                                {
                                    Log.WriteLine("Spawned guaranteed " + e.Name + " on floor " + parent.Floor);
                                    r.SetHazard(Math.Max(0, r.Hazard - e.Hazard));
                                    // Taking the room out of the list keeps it from getting a
                                    // second guaranteed mob.
                                    rcs.Remove(r);
                                    spawnedCount++;

                                    // These draws use LtRandom, so they leave the main stream
                                    // untouched: a 95% chance of SpawnLts(1) and a separate 50%
                                    // chance of SpawnLts(2).
                                    if (LtRandom.NextDouble() < 0.95)
                                        r.SpawnLts(1);
                                    if (LtRandom.NextDouble() < 0.5)
                                        r.SpawnLts(2);
                                    break;
                                }
                            }
                        }
                        // A pass that places nothing ends this mob's placement even if its count
                        // is not met.
                        if (spawn == null)
                            break;
                    }
                }
            }
            // Normal spawning runs for every room whether or not guaranteed spawns are enabled.
            foreach (BaseRoom room in rooms)
            {
                room.Spawn();
            }
        }

        /// <summary>
        /// Chooses which room starts the connection: a corridor connects to a non-corridor, and a
        /// wider corridor to a narrower one. Equal corridors or two non-corridors are settled by a
        /// coin flip on the main stream, which is drawn from only in that last case.
        /// </summary>
        protected virtual void ConnectRooms(BaseRoom a, BaseRoom b)
        {
            if (a is Corridor && !(b is Corridor))
            {
                a.ConnectTo(b);
            }
            else if (b is Corridor && !(a is Corridor))
            {
                b.ConnectTo(a);
            }
            else if (a is Corridor && b is Corridor && (((Corridor) a).Width > ((Corridor) b).Width))
            {
                a.ConnectTo(b);
            }
            else if (a is Corridor && b is Corridor && (((Corridor) b).Width > ((Corridor) a).Width))
            {
                b.ConnectTo(a);
            }
            else if (random.NextDouble() <= 0.5)
            {
                a.ConnectTo(b);
            }
            else
            {
                b.ConnectTo(a);
            }
        }

        /// <summary>
        /// Uses the given room or a new one, and turns a StandardRoom into a corridor with chance
        /// corridorChance while special rooms are kept. The corridor still passes through
        /// CreateRoom(BaseRoom), so a special cell on this spot replaces it. A discarded
        /// StandardRoom never touched the treasure count.
        /// </summary>
        protected virtual BaseRoom CreateRoomOrCorridor(int x, int y, BaseRoom room = null)
        {
            BaseRoom randomRoom = (room == null) ? CreateRoom(x, y) : room;
            if (randomRoom.GetType() == typeof(StandardRoom) && random.NextDouble() < corridorChance)
                return CreateRoom(new Corridor(parent, this, x, y, 2));
            return randomRoom;
        }

        /// <summary>
        /// True only when Data holds a Point for the royal chest that matches the cell; a missing
        /// or non-Point entry gives false.
        /// </summary>
        private bool IsRoyalChestPos(int x, int y)
        {
            object roycp;
            if (Data.TryGetValue("royal chest position", out roycp) && roycp is Point)
            {
                Point cp = (Point) roycp;
                if (x == cp.X && y == cp.Y)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same check against the shop cell.
        /// </summary>
        private bool IsShopPos(int x, int y)
        {
            object roycp;
            if (Data.TryGetValue("shop position", out roycp) && roycp is Point)
            {
                Point cp = (Point)roycp;
                if (x == cp.X && y == cp.Y)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same check against the cratefish king cell.
        /// </summary>
        private bool IsKingPos(int x, int y)
        {
            object roycp;
            if (Data.TryGetValue("cratefish king position", out roycp) && roycp is Point)
            {
                Point cp = (Point)roycp;
                if (x == cp.X && y == cp.Y)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// With chance specialRoomChance asks the picker for a special room, otherwise makes a
        /// StandardRoom, then applies the special cell overrides. Each TreasureRoom, including one
        /// forced on the royal chest cell, raises the count, and once it reaches maxTreasureRooms
        /// the picker stops offering TreasureRoom. Example with a cap of 2: the second treasure
        /// room removes the type from the picker.
        /// </summary>
        protected virtual BaseRoom CreateRoom(int x, int y) {
            BaseRoom room = (Random.NextDouble() < specialRoomChance) ? roomPicker.Random(Random, parent, this, x, y) :
                new StandardRoom(parent, this, x, y, true, true);
            room = CreateRoom(room);
            if (room.GetType() == typeof(TreasureRoom))
            {
                int trCount = (int) Data["treasure room count"];
                trCount++;
                if (trCount >= maxTreasureRooms)
                {
                    roomPicker.Remove(typeof(TreasureRoom));
                }
                Data["treasure room count"] = trCount;
            }
            return room;
        }

        /// <summary>
        /// Special cell overrides: the royal chest cell becomes a TreasureRoom half the time, and
        /// otherwise a corridor there becomes a StandardRoom while any other room is kept; shop and
        /// king cells always get their rooms. Generate keeps the three cells distinct, so at most
        /// one override applies.
        /// </summary>
        protected virtual BaseRoom CreateRoom(BaseRoom randomRoom)
        {
            int x = randomRoom.X;
            int y = randomRoom.Y;
            if (IsRoyalChestPos(x, y))
            {
                if (Random.NextDouble() < 0.5)
                    return new TreasureRoom(parent, this, x, y);
                if (randomRoom is Corridor)
                    return new StandardRoom(parent, this, x, y, true, true);
            }
            if (IsShopPos(x, y))
                return new Shop(parent, this, x, y);
            if (IsKingPos(x, y))
                return new CratefishKingRoom(parent, this, x, y);
            return randomRoom;
        }

        public int CellWidth
        {
            get
            {
                return cellWidth;
            }
        }

        public int CellHeight
        {
            get
            {
                return cellHeight;
            }
        }

        public int RoomWidth
        {
            get
            {
                return roomWidth;
            }
        }

        public int RoomHeight
        {
            get
            {
                return roomHeight;
            }
        }

        /// <summary>
        /// Returns the main stream itself, so draws made through it advance the same sequence
        /// generation uses.
        /// </summary>
        public Random Random
        {
            get
            {
                return random;
            }
        }

        /// <summary>
        /// Returns the secondary stream itself; draws from it do not shift Random.
        /// </summary>
        public Random LtRandom
        {
            get
            {
                return ltRandom;
            }
        }

        /// <summary>
        /// Reads path, so it needs a generated path.
        /// </summary>
        public BaseRoom From
        {
            get
            {
                return rooms[path.From.X, path.From.Y];
            }
        }

        /// <summary>
        /// The live dictionary; keys used here are "treasure room count", "royal chest position",
        /// "shop position" and "cratefish king position".
        /// </summary>
        public Dictionary<string, object> Data
        {
            get
            {
                return data;
            }
        }

        /// <summary>
        /// The live set that ReserveTile and UnreserveTile edit.
        /// </summary>
        public HashSet<Point> ReservedTiles
        {
            get
            {
                return reservedTiles;
            }
        }


        /// <summary>
        /// The live candidate set that MergeDoors rewrites and Generate turns into doors.
        /// </summary>
        public HashSet<DoorLocation> DoorLocations
        {
            get
            {
                return doorLocations;
            }
        }

        public BaseRoom[,] Rooms
        {
            get
            {
                return rooms;
            }
        }

        public Level Parent
        {
            get
            {
                return parent;
            }
        }

        /// <summary>
        /// Null when the grid is 1x1 on a fresh generator.
        /// </summary>
        public GridPath Path
        {
            get
            {
                return path;
            }
        }

        /// <summary>
        /// Read at the start of Generate, so set it before calling Generate.
        /// </summary>
        public bool HasGuaranteedSpawns
        {
            get
            {
                return hasGuaranteedSpawns;
            }
            set
            {
                hasGuaranteedSpawns = value;
            }
        }
    }
}
