/*
 * Decides where decorations may be placed in a room and which way they face. It reduces a tile's
 * eight neighbours to a bitmask and looks that mask up in fixed sets. IsValidCase rejects masks of
 * open neighbours that appear in invalidCases. CanAnchor adds walkability, stairs and reservation
 * checks, then tests a separate walkable-neighbour mask against the corner or wall sets, or
 * requires a clear 5x5 area for open anchors. OrientAlongWall uses a smaller four-bit mask of
 * blocked orthogonal neighbours to pick a facing, falling back to the room's random source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace MidBoss.Environments
{
    public static class DecoPlacer
    {
        /// <summary>
        /// Masks that fail IsValidCase, in the bit layout produced by the neighbour loops below.
        /// </summary>
        private static readonly HashSet<int> invalidCases = new HashSet<int>
        {
            10,
            14,
            18, 19,
            24, 25, 26, 27, 28, 29, 30,
            42, 46,
            50, 51, 56, 57, 58, 59, 60, 61, 62, 66, 67, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 93, 94, 95, 98, 99, 102, 103, 106, 110, 112, 113, 114, 115, 116, 117, 118, 119, 120, 121, 122, 123, 124, 125, 126,
            138, 142, 146, 147,
            152, 153, 154, 155, 156, 157, 158,
            170, 174, 178, 179,
            184, 185, 186, 187, 188, 189, 190, 194, 195, 198, 199, 200, 201, 202, 203, 204, 205, 206, 207, 210, 211, 216, 217, 218, 219, 220, 221, 222, 226, 227, 230, 231, 234, 238, 242, 243,
            250
        };

        /// <summary>
        /// Masks accepted for ClusterAnchor.Corner, compared against the walkable-neighbour mask
        /// built in CanAnchor.
        /// </summary>
        private static readonly HashSet<int> cornerAnchors = new HashSet<int>
        {
            11,
            22,
            104,
            208,
            244,
            233,
            47,
            151,
            240,
            212,
            232,
            105,
            15,
            43,
            23,
            150
        };

        /// <summary>
        /// Masks accepted for ClusterAnchor.Wall; 11, 22, 104 and 208 also appear in cornerAnchors,
        /// so a tile with one of these masks passes either anchor type.
        /// </summary>
        private static readonly HashSet<int> wallAnchors = new HashSet<int>
        {
            11,
            22,
            104,
            208,
            107,
            31,
            214,
            248
        };

        public static bool IsValidCase(int c)
        {
            return !invalidCases.Contains(c);
        }

        /// <summary>
        /// Returns false at once if the centre is closed. Neighbours are read row by row from y-1
        /// to y+1 and x-1 to x+1, skipping the centre: bits 1, 2 and 4 are the row above from left
        /// to right, 8 and 16 are left and right, and 32, 64 and 128 are the row below. Example: if
        /// only the right neighbour is open, n is 16, which is not in invalidCases, so the case is
        /// valid.
        /// </summary>
        public static bool IsValidCase(Point position, Func<Point, bool> isOpenFunc)
        {
            if (!isOpenFunc(position))
                return false;
            int n = 0, test = 1;
            for (int i = -1; i < 2; i++)
                for (int j = -1; j < 2; j++)
                    if (j != 0 || i != 0)
                    {
                        if (isOpenFunc(new Point(position.X + j, position.Y + i)))
                            n |= test;
                        // test advances only for non-centre cells, so exactly eight bits are used
                        // and n stays within 0..255.
                        test <<= 1;
                    }
            return IsValidCase(n);
        }

        /// <summary>
        /// Builds a mask in which 1, 2, 4 and 8 mark a non-walkable tile to the north, west, east
        /// and south. flipped changes the result only in the one-wall and three-wall cases; the
        /// two-wall cases pick at random.
        /// </summary>
        public static Direction OrientAlongWall(BaseRoom room, Point pos, bool flipped = false)
        {
            Direction d;
            int n = 0;
            n |= room[pos.X, pos.Y - 1].IsWalkable ? 0 : 1;
            n |= room[pos.X - 1, pos.Y].IsWalkable ? 0 : 2;
            n |= room[pos.X + 1, pos.Y].IsWalkable ? 0 : 4;
            n |= room[pos.X, pos.Y + 1].IsWalkable ? 0 : 8;
            switch (n)
            {
                case 1://northwall
                    d = flipped ? Direction.DownRight : Direction.DownLeft;
                    break;
                case 2://west wall
                case 11:
                    d = flipped ? Direction.DownLeft : Direction.DownRight;
                    break;
                case 3://north&west wall
                    d = room.Random.NextDouble() < 0.5 ? Direction.DownLeft : Direction.DownRight;
                    break;
                case 4://east wall
                case 13:
                    d = flipped ? Direction.UpRight : Direction.UpLeft;
                    break;
                case 5://north&east wall
                    d = room.Random.NextDouble() < 0.5 ? Direction.DownLeft : Direction.UpLeft;
                    break;
                case 6://west&east wall
                    d = room.Random.NextDouble() < 0.5 ? Direction.DownLeft : Direction.UpRight;
                    break;
                case 7:
                    d = flipped ? Direction.DownRight : Direction.DownLeft;
                    break;
                case 8://south wall
                case 14:
                    d = flipped ? Direction.UpLeft : Direction.UpRight;
                    break;
                case 9://north&south wall
                    d = room.Random.NextDouble() < 0.5 ? Direction.UpLeft : Direction.DownRight;
                    break;
                case 10://west&south wall
                    d = room.Random.NextDouble() < 0.5 ? Direction.UpRight : Direction.DownRight;
                    break;
                case 12://east&south wall
                    d = room.Random.NextDouble() < 0.5 ? Direction.UpLeft : Direction.UpRight;
                    break;
                // Reached only when n is 0 (no blocked neighbours) or 15 (all four blocked), since
                // every value from 1 to 14 has its own case.
                default:
                    switch (room.Random.Next(4))
                    {
                        case 0:
                            d = Direction.DownLeft;
                            break;
                        case 1:
                            d = Direction.UpLeft;
                            break;
                        case 2:
                            d = Direction.UpRight;
                            break;
                        default:
                            d = Direction.DownRight;
                            break;
                    }
                    break;
            }
            return d;
        }

        public static bool CanAnchor(BaseRoom room, ClusterAnchor anchor, Point pos)
        {
            // Every anchor type must first pass these basic tile checks, including IsValidCase
            // with the room's open-tile test.
            Tile tile = room[pos.X, pos.Y];
            if (!tile.IsWalkable || tile.Type == TileType.Stairs || room.IsReserved(pos) || !DecoPlacer.IsValidCase(pos, room.IsOpenTile))
                return false;
            if (anchor == ClusterAnchor.Both)
                return CanAnchor(room, ClusterAnchor.Corner, pos) || CanAnchor(room, ClusterAnchor.Wall, pos);
            if (anchor == ClusterAnchor.Corner || anchor == ClusterAnchor.Wall)
            {
                // Same bit order as IsValidCase, but built from IsWalkable rather than IsOpenTile,
                // so the two masks can differ for the same tile.
                int n = 0, test = 1;
                for (int i = -1; i < 2; i++)
                    for (int j = -1; j < 2; j++)
                        if (j != 0 || i != 0)
                        {
                            Tile tile2 = room[pos.X + j, pos.Y + i];
                            if (tile2.IsWalkable)
                                n |= test;
                            test <<= 1;
                        }
                HashSet<int> hs = anchor == ClusterAnchor.Corner ? cornerAnchors : wallAnchors;
                return hs.Contains(n);
            }
            else if (anchor == ClusterAnchor.Open)
            {
                // Scans the 5x5 block centred on pos, centre included; a single non-walkable tile
                // rejects the position.
                for (int i = -2; i < 3; i++)
                    for (int j = -2; j < 3; j++)
                        if (!room[pos.X + j, pos.Y + i].IsWalkable)
                            return false;
                return true;
            }
            else
                return true;
        }
        
    }
}
