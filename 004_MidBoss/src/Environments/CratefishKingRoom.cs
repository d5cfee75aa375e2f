/*
 * Lays out the cratefish king's room. Generate picks a random floor size and, from the path cell's
 * connections, a facing that fixes the footprint: 3 wide by 4 tall for DownLeft, 4 by 3 otherwise.
 * CreateContent centers that footprint on the floor as a 3x3 stomp square, plus one extra row
 * below or column to the right that holds two statues and a cutscene trigger. CreateContent reads
 * the facing and footprint fields that Generate sets, so Generate must run first. Decorate adds
 * two candlestick clusters before the base decoration.
 */
using Galsavel.Framework;
using Galsavel.Framework.Random;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using MidBoss.Events;

namespace MidBoss.Environments
{
    public class CratefishKingRoom : StandardRoom
    {
        /// <summary>
        /// Facing chosen in Generate; it decides both the footprint size and which side of the
        /// square gets the statues.
        /// </summary>
        private Direction kingDir;

        private int kingWidth;
        private int kingHeight;

        public CratefishKingRoom(Level parent, LevelGenerator generator, int x, int y) : base(parent, generator, x, y, false, false)
        {

        }

        public override void Generate()
        {
            // Width and height are each drawn from 6 up to the room's Width or Height, with the +1
            // letting the full size be picked.
            floorPlan = new Rectangle(0, 0, Random.Next(6, Width + 1), Random.Next(6, Height + 1));

            GridPath path = generator.Path;

            // Choose a kind of bottom corner they'll face.
            if (path.Grid[X, Y].Connections.Contains(CellConnection.East) &&
                path.Grid[X, Y].Connections.Contains(CellConnection.South) ||
                path.Grid[X, Y].Connections.Contains(CellConnection.North) &&
                path.Grid[X, Y].Connections.Contains(CellConnection.West))
            {
                // A cell joined East and South, or North and West, is caught here first, so these
                // pairs never reach the single-connection tests below.
                kingDir = Random.NextDouble() < 0.5 ? Direction.Left : Direction.Right;
            }
            else if (path.Grid[X, Y].Connections.Contains(CellConnection.East) || 
                path.Grid[X, Y].Connections.Contains(CellConnection.North))
            {
                // Any remaining cell with an East or North connection faces down-left; South or
                // West falls to the next branch.
                kingDir = Direction.DownLeft;
            }
            else if (path.Grid[X, Y].Connections.Contains(CellConnection.South) ||
                path.Grid[X, Y].Connections.Contains(CellConnection.West))
            {
                kingDir = Direction.DownRight;
            }
            else
            {
                kingDir = Random.NextDouble() < 0.5 ? Direction.Left : Direction.Right;
            }

            // Only DownLeft stands the footprint upright (3x4); Left, Right and DownRight all use
            // 4x3.
            kingWidth = kingDir == Direction.DownLeft ? 3 : 4;
            kingHeight = kingDir == Direction.DownLeft ? 4 : 3;
            
            base.Generate();
        }

        public override void CreateContent()
        {
            Fill(floorPlan, TileType.Floor, TileGraphic.Floor);
            
            // Centers the footprint with integer division. For example, an 8x6 floor at the origin
            // facing DownRight (4x3) gives kingPos (2, 1).
            Point kingPos = new Point(floorPlan.X + (floorPlan.Width - kingWidth) / 2, floorPlan.Y + (floorPlan.Height - kingHeight) / 2);

            Rectangle kingRect = new Rectangle(kingPos.X, kingPos.Y, 3, 3);

            // Create a 3x3 square of special tiles representing where the cratefish king can move.
            FillToType(kingRect, TileType.KingStomp, TileGraphic.Smoke);

            // Find out how many rows/columns away from this square we can go (if any), limited to 1.
            Rectangle paddedKingRect = kingRect;
            // Inflating grows the square by one tile on each side, and intersecting with the floor
            // trims whatever falls outside it, so a square touching the floor's edge gets no
            // padding there.
            paddedKingRect.Inflate(1, 1);
            paddedKingRect = Rectangle.Intersect(paddedKingRect, floorPlan);

            // Annotate with bricks (the CK can't go here)
            Fill(paddedKingRect, TileType.Floor, TileGraphic.Bricks);

            // The king is spawned on the square's bottom-right tile, two tiles in from kingPos on
            // both axes.
            CratefishKing king = (CratefishKing)SpawnEntityAt("Cratefish king", kingPos.X + 2, kingPos.Y + 2);
            king.Direction = kingDir;

            CutsceneTrigger cameraBlock;

            // DownLeft puts the statues and trigger on the row just below the square (kingPos.Y +
            // 3), with the trigger between the two statues. Other facings use the column just to
            // its right (kingPos.X + 3).
            if (kingDir == Direction.DownLeft)
            {
                // Left part
                SpawnEntityAt("Cratefish statue", kingPos.X, kingPos.Y + 3).Direction = kingDir;

                // Right part
                SpawnEntityAt("Cratefish statue", kingPos.X + 2, kingPos.Y + 3).Direction = kingDir;

                // Camera block
                ReserveTile(new Point(kingPos.X + 1, kingPos.Y + 3));
                cameraBlock = SpawnEntityAt("Cutscene.CratefishKing", kingPos.X + 1, kingPos.Y + 3) as CutsceneTrigger;
            }
            else
            {
                // Upper part
                SpawnEntityAt("Cratefish statue", kingPos.X + 3, kingPos.Y).Direction = kingDir;

                // Lower part
                SpawnEntityAt("Cratefish statue", kingPos.X + 3, kingPos.Y + 2).Direction = kingDir;

                // Camera block
                ReserveTile(new Point(kingPos.X + 3, kingPos.Y + 1));
                cameraBlock = SpawnEntityAt("Cutscene.CratefishKing", kingPos.X + 3, kingPos.Y + 1) as CutsceneTrigger;
            }

            // The as cast yields null when the spawned entity is not a CutsceneTrigger, so the
            // target is only set when it is one; the target is the square's centre tile.
            if (cameraBlock != null)
            {
                cameraBlock.Target = Translate(new Point(kingPos.X + 1, kingPos.Y + 1));
            }

            base.CreateContent();
        }

        public override void Decorate()
        {
            // Spawns two silver candlestick clusters before the base decoration runs.
            SpawnClusters(typeof(SilverTallCandlestickCluster), 2);

            base.Decorate();
        }
    }
}
