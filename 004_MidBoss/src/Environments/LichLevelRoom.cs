/*
 * Builds a fixed lich-level layout from a character map. Generate walks the map row by row, turns
 * each character into a tile and, where the character calls for it, spawns candlesticks, racks,
 * chests, portcullises, lords and cutscene entities. The tile lists for the three side rooms are
 * stored in Parent.Meta during Generate and read back by Spawn, so Generate must run first. Doors
 * and furnishing orientation read neighbouring tiles, so they are handled after the walk, along
 * with both stairs. Spawn then fills each side room with minions through SpawnInto and
 * SpawnEntity, which use up randomly chosen points.
 */
using Microsoft.Xna.Framework;

using Galsavel.Framework;
using MidBoss.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MidBoss.Environments
{
    public class LichLevelRoom : StandardRoom
    {
        /// <summary>
        /// Both stair fields are filled by Generate through the out arguments of
        /// StairsRoom.CreateStairs and stay null until then.
        /// </summary>
        Stairs _stairsDown;
        Stairs _stairsUp;

        public LichLevelRoom(Level parent, LevelGenerator generator, int x, int y) : base(parent, generator, x, y, false, false)
        {
        }

        /// <summary>
        /// Tiles and SpawnEntityAt use the room-local (x, y) read from the map: x is the character
        /// index within a line and y is the line index. Only AudienceLoc is passed through
        /// Translate.
        /// </summary>
        public override void Generate()
        {
            // Holds the most recently spawned portcullis, so the third switch below can tag it for
            // the same cell.
            IEntity portcullis = null;
            IEntity weaponRack = null;
            IEntity armorRack = null;

            // Each spawned rack or chest is kept with its map point, so it can be oriented once
            // the whole map is built.
            List<Tuple<IEntity, Point>> furnishings = new List<Tuple<IEntity, Point>>();
            LichLord lord;

            Point? upstairsPoint = null;
            Point? downstairsPoint = null;

            // Legend, as the switches below read it: '#' is wall; '/', '[', '+' and '&' are light
            // marble; '*' and '?' are dark marble; 'C', 'F', 'G', 'M' and 'X' use the random
            // ground graphic; '1' to '3' are cobble cells of side rooms 1 to 3; 'a', 'b', 'c' and
            // '=' are portcullises; 'T' is a door; 'D' and 'U' are stair points. Every other
            // character falls to the default floor.
            var map =
                "               #########               \r\n" +
                "               #       #               \r\n" +
                "               #       #               \r\n" +
                "               # 9   9 #               \r\n" +
                "               # 8 D 8 #               \r\n" +
                "               # 7   7 #               \r\n" +
                "               #       #               \r\n" +
                "               #       #               \r\n" +
                "###################=###################\r\n" +
                "#3333333#      %       %      #3333333#\r\n" +
                "#3333333#^  !CCCCCCMCCCCCC!  ^#3333333#\r\n" +
                "#3333333c    CCCCFCCCGCCCC    c3333333#\r\n" +
                "#3333333c    CCCCCCCCCCCCC    c3333333#\r\n" +
                "#3333333c    CCCCCCCCCCCCC    c3333333#\r\n" +
                "#3333333#    CCCCCCCCCCCCC    #3333333#\r\n" +
                "#3333333# //[CCCCCCXCCCCCC[// #3333333#\r\n" +
                "######### /##+////CCC////+##/ #########\r\n" +
                "#1111111# /##&****CCC****&##/ #2222222#\r\n" +
                "#1111111# ////****CCC****//// #2222222#\r\n" +
                "#1111111a   /*****CCC*****/   b2222222#\r\n" +
                "#1111111a   /****?CCC?****/   b2222222#\r\n" +
                "#1111111a   /*****CCC*****/   b2222222#\r\n" +
                "#1111111#   /*****CCC*****/   #2222222#\r\n" +
                "#1111111# ////****CCC****//// #2222222#\r\n" +
                "######### /##&****CCC****&##/ #########\r\n" +
                "        # /##+////CCC////+##/ #        \r\n" +
                "        # ////   !CCC!   //// #        \r\n" +
                "        #         CCC         #        \r\n" +
                "        ########  CCC  ########        \r\n" +
                "               #  CCC  #               \r\n" +
                "               #  CCC  #               \r\n" +
                "               #  CCC  #               \r\n" +
                "               # !CCC! #               \r\n" +
                "               #  CCC  #               \r\n" +
                "               #  CCC  #               \r\n" +
                "               #  CCC  #               \r\n" +
                "               #  CCC  #               \r\n" +
                "               #  CCC  #               \r\n" +
                "               # !CCC! #               \r\n" +
                "               #  CCC  #               \r\n" +
                "               #  CCC  #               \r\n" +
                "               #  CCC  #               \r\n" +
                "               #  CCC  #               \r\n" +
                "               #  CCC  #               \r\n" +
                "               # !CCC! #               \r\n" +
                "               #       #               \r\n" +
                "               ####T####               \r\n" +
                "               #       #               \r\n" +
                "               #       #               \r\n" +
                "               #       #               \r\n" +
                "               #   U   #               \r\n" +
                "               #       #               \r\n" +
                "               #       #               \r\n" +
                "               #       #               \r\n" +
                "               #########               ";

            // Picked once before the walk, so every 'C', 'F', 'G', 'M' and 'X' tile of this room
            // shares the same graphic.
            var randomGroundTile = (TileGraphic)(2 + (byte)Random.Next(3));

            var doors = new List<Point>();
            var room1Tiles = new List<Point>();
            // The list is stored before it is filled. The walk adds to this same instance, and
            // Spawn later copies it.
            Parent.Meta["room1Tiles"] = room1Tiles;

            var room2Tiles = new List<Point>();
            Parent.Meta["room2Tiles"] = room2Tiles;

            var room3Tiles = new List<Point>();
            Parent.Meta["room3Tiles"] = room3Tiles;

            int y = 0;
            // Splitting on both "\r\n" and "\n" keeps y counting one per row whichever line ending
            // a row uses.
            foreach (var line in map.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                // Trailing spaces are dropped, so cells to the right of a row's last non-space
                // character get no tile here.
                var str = line.TrimEnd();
                // Stays Void until the row's first non-space character, so leading spaces become
                // Void tiles while later spaces become paved floor. Cells '1' to '3' also take
                // their type from it.
                var savedType = TileType.Void;
                int x = 0;

                foreach (var c in str)
                {
                    switch (c)
                    {
                        case '#':
                            this[x, y] = new Tile(TileType.Wall);
                            break;
                        case '&':
                        case '+':
                        case '/':
                        case '[':
                            this[x, y] = new Tile(TileType.Floor) { Graphics = TileGraphic.MarbleLight };
                            break;
                        case '*':
                        case '?':
                            this[x, y] = new Tile(TileType.Floor) { Graphics = TileGraphic.MarbleDark };
                            break;
                        case 'C':
                        case 'F':
                        case 'G':
                        case 'M':
                        case 'X':
                            this[x, y] = new Tile(TileType.Floor) { Graphics = randomGroundTile };
                            break;
                        case '1':
                        case '2':
                        case '3':
                            // In this map savedType is Floor here, because each numbered cell
                            // follows a '#' on its row.
                            this[x, y] = new Tile(savedType) { Graphics = TileGraphic.Cobble };
                            break;
                        case 'a':
                        case 'b':
                        case 'c':
                        case '=':
                            this[x, y] = new Tile(TileType.Portcullis) { Graphics = TileGraphic.StonePaver };
                            break;
                        case 'T':
                        case '~':
                            this[x, y] = new Tile(TileType.ClosedDoor) { Graphics = TileGraphic.StonePaver };
                            break;
                        default:
                            // Spaces and every marker or furnishing character not listed above
                            // land here. They become paved floor once the row has started, or a
                            // bare Void tile before that.
                            if (savedType == TileType.Floor)
                                this[x, y] = new Tile(savedType) { Graphics = TileGraphic.StonePaver };
                            else
                                this[x, y] = new Tile(savedType);
                            break;
                    }

                    // This is set after the tile is placed, so the first non-space character
                    // itself still sees the previous value.
                    if (c != ' ')
                        savedType = TileType.Floor;

                    // The second switch runs once the tile for this cell exists, spawning entities
                    // and recording points.
                    switch (c)
                    {
                        case '?':
                        case '!':
                        case '[':
                            SpawnEntityAt("Lich level candlestick", x, y);
                            break;
                        case '&':
                        case '%':
                            furnishings.Add(new Tuple<IEntity, Point>(armorRack = SpawnEntityAt("Armor stand", x, y), new Point(x, y)));
                            break;
                        case '^':
                        case '+':
                            furnishings.Add(new Tuple<IEntity, Point>
                            (
                                weaponRack = SpawnEntityAt("Weapon rack", x, y), new Point(x, y)
                            ));
                            break;
                        case '7':
                            furnishings.Add(new Tuple<IEntity, Point>(SpawnEntityAt("Royal chest", x, y), new Point(x, y)));
                            break;
                        case '8':
                            furnishings.Add(new Tuple<IEntity, Point>(SpawnEntityAt("Ornate chest", x, y), new Point(x, y)));
                            break;
                        case '9':
                            furnishings.Add(new Tuple<IEntity, Point>(SpawnEntityAt("Plain chest", x, y), new Point(x, y)));
                            break;
                        case '1':
                            room1Tiles.Add(new Point(x, y));
                            break;
                        case '2':
                            room2Tiles.Add(new Point(x, y));
                            break;
                        case '3':
                            room3Tiles.Add(new Point(x, y));
                            break;
                        case '=':
                            // The '=' gate in the top wall faces DownLeft, while the side-room
                            // gates 'a', 'b' and 'c' face DownRight.
                            portcullis = SpawnEntityAt("Portcullis", x, y);
                            portcullis.Direction = Direction.DownLeft;
                            break;
                        case 'a':
                        case 'b':
                        case 'c':
                            portcullis = SpawnEntityAt("Portcullis", x, y);
                            portcullis.Direction = Direction.DownRight;
                            break;
                        case 'D':
                            downstairsPoint = new Point(x, y);
                            break;
                        case 'U':
                            upstairsPoint = new Point(x, y);
                            break;
                        case 'F':
                            // The cast throws if the spawned entity is not a LichLord. Each lord's
                            // inventory is generated right after it is spawned.
                            lord = (LichLord)SpawnEntityAt("The fool", x, y);
                            lord.GenerateInventory();
                            break;
                        case 'G':
                            lord = (LichLord)SpawnEntityAt("The general", x, y);
                            lord.GenerateInventory();
                            break;
                        case 'M':
                            lord = (LichLord)SpawnEntityAt("The monarch", x, y);
                            lord.GenerateInventory();
                            break;
                        case 'X':
                            // LichLevel is Parent as LichLevel, so an 'X' cell needs the parent to
                            // be a LichLevel. The point is translated to level coordinates first.
                            LichLevel.AudienceLoc = Translate(new Point(x, y));
                            break;
                        case '~':
                            doors.Add(new Point(x, y));
                            break;
                        case 'T':
                            doors.Add(new Point(x, y));
                            // 'T' marks both a door, which is spawned after the walk, and the
                            // position of the lich lords cutscene entity.
                            SpawnEntityAt("Cutscene.LichLords", x, y);
                            break;
                        case 't':
                            SpawnEntityAt("Cutscene.LichLords", x, y);
                            break;
                    }

                    // The third switch tags the portcullis that the second switch just spawned for
                    // this same cell, so the order of the two switches matters. The room number
                    // matches the roomNTiles list beside each side gate, and '=' is flagged as
                    // final.
                    switch (c)
                    {
                        case 'a':
                            portcullis.Meta["room"] = 1;
                            break;
                        case 'b':
                            portcullis.Meta["room"] = 2;
                            break;
                        case 'c':
                            portcullis.Meta["room"] = 3;
                            break;
                        case '=':
                            portcullis.Meta["final"] = true;
                            break;
                    }

                    x++;
                }

                y++;
            }

            // Doors are spawned only after the whole map is laid out, so both horizontal
            // neighbours already exist. A door with walls on its left and right faces DownLeft,
            // and any other door faces DownRight. For example, 'T' in "####T####" has '#' on both
            // sides, so it faces DownLeft.
            foreach (var door in doors)
            {
                bool betweenWalls = this[door.X - 1, door.Y].Type == TileType.Wall && this[door.X + 1, door.Y].Type == TileType.Wall;
                var doorEntity = SpawnEntityAt("Door", door.X, door.Y);
                doorEntity.Direction = betweenWalls ? Direction.DownLeft : Direction.DownRight;
            }

            // Both stair characters are required: a map without 'D' or 'U' makes Generate throw
            // here.
            if (!downstairsPoint.HasValue)
                throw new Exception("Stairs down position not set in lich level");

            if (!upstairsPoint.HasValue)
                throw new Exception("Stairs up position not set in lich level");

            Point stairsDownPos, stairsUpPos;
            // These calls fill _stairsDown and _stairsUp through their last out parameter.
            StairsRoom.CreateStairs(this, downstairsPoint.Value.X, downstairsPoint.Value.Y, true, true, out stairsDownPos, out _stairsDown);
            StairsRoom.CreateStairs(this, upstairsPoint.Value.X, upstairsPoint.Value.Y, true, false, out stairsUpPos, out _stairsUp);

            // Orientation waits until every tile is set, because OrientAlongWall receives the
            // whole room and the furnishing's point, and neighbours to the right and below must
            // already be final.
            foreach (var furnishing in furnishings)
                furnishing.Item1.Direction = DecoPlacer.OrientAlongWall(this, furnishing.Item2, false);
        }

        /// <summary>
        /// Empty: all of this room's content is produced in Generate.
        /// </summary>
        public override void CreateContent()
        {
        }

        public override void Decorate()
        {
        }

        /// <summary>
        /// Each call gets a copy of the stored tile list because SpawnEntity removes points, which
        /// leaves the Meta lists intact. Rooms 1 and 2 use addition 1 and multiplier 1, and room 3
        /// uses addition 0 and multiplier 2.
        /// </summary>
        public override void Spawn()
        {
            SpawnInto(LichLevelGenerator.FoolMinions, new List<Point>(Parent.Meta["room1Tiles"]), 1, 1);
            SpawnInto(LichLevelGenerator.GeneralMinions, new List<Point>(Parent.Meta["room2Tiles"]), 1, 1);
            SpawnInto(LichLevelGenerator.MonarchMinions, new List<Point>(Parent.Meta["room3Tiles"]), 0, 2);
        }

        /// <summary>
        /// Every spawnable entity whose Type appears in types is spawned several times. Entities
        /// are ordered by descending position in types, so those of the last-listed type come first
        /// and get the smallest counts.
        /// </summary>
        protected void SpawnInto(List<Type> types, List<Point> points, int addition = 1, int multiplier = 1)
        {
            var entities = Spawner.SpawnableEntities.Values
                .Where(ent => types.Contains(ent.Type))
                .OrderByDescending(ent => types.IndexOf(ent.Type))
                .ToList();

            if (entities.Count == 0)
                return;

            for (int i = 0; i < entities.Count; i++)
            {
                // The index is clamped to 1 to 3, then addition is added and the sum is
                // multiplied. With addition 1 and multiplier 1, i = 0 and 1 give 2, i = 2 gives 3,
                // and i of 3 or more gives 4. With addition 0 and multiplier 2, the counts are 2,
                // 2, 4, then 6.
                int count = Calc.Clamp(i, 1, 3) + addition;
                count *= multiplier;

                // All spawns share points, so each attempt uses up tiles. Once the list is empty,
                // later calls return null and the loop runs on without spawning.
                for (int j = 0; j < count; j++)
                    SpawnEntity(entities[i], points);
            }
        }

        /// <summary>
        /// Draws random points without replacement for up to 300 attempts, and each drawn point
        /// leaves the caller's list whether or not it is used. A point is rejected if either
        /// coordinate is negative, if CanSpawnMobile refuses it, or if its tile is stairs or a
        /// closed door. Returns null when the list is empty or used up, or when the attempts run
        /// out.
        /// </summary>
        public IEntity SpawnEntity(SpawnableEntity entity, List<Point> points)
        {
            if (points.Count == 0)
                return null;

            for (int attempt = 0; attempt < 300 && points.Count > 0; attempt++)
            {
                var point = points[Random.Next(points.Count)];
                points.Remove(point);

                if (point.X > -1 && point.Y > -1 && CanSpawnMobile(point))
                {
                    var tile = this[point.X, point.Y];
                    if (tile.Type != TileType.Stairs && this[point.X, point.Y].Type != TileType.ClosedDoor)
                    {
                        // Room-local points are translated to level coordinates, and each spawn
                        // gets its own seed from the level's seed generator.
                        var spawned = Spawner.SpawnEntity(entity, parent, TranslateX(point.X), TranslateY(point.Y), null, true);
                        spawned.Seed = parent.EntitySeedGenerator.Next();
                        return spawned;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Empty, because doors are spawned in Generate.
        /// </summary>
        public override void AddDoors()
        {
        }

        /// <summary>
        /// Null until Generate has created the stairs.
        /// </summary>
        public Stairs StairsUp
        {
            get { return _stairsUp; }
        }

        public Stairs StairsDown
        {
            get { return _stairsDown; }
        }

        /// <summary>
        /// Null when the parent level is not a LichLevel.
        /// </summary>
        public LichLevel LichLevel
        {
            get { return Parent as LichLevel; }
        }
    }
}
