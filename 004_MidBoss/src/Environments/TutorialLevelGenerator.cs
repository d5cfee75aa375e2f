/*
 * Builds a fixed 3x3 tutorial level instead of a random one. The constructor marks the parent
 * level as a tutorial. GenerateRooms then puts a hand-picked room in each cell, with most chest,
 * tome and rack settings set to zero. GeneratePath wires one fixed route through the same cell
 * coordinates, so a change to the room layout needs a matching change to the connections.
 * SpawnMobs adds scripted content on top of the base spawns: a merchant beside the down stairs,
 * cutscene triggers around it, a zombie and skeleton pair, and up to three rats.
 */
using System;
using System.Linq;
using MidBoss.Entities;
using MidBoss.Items;
using Galsavel.Framework.Random;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework;
using System.Collections.Generic;

namespace MidBoss.Environments
{
    public class TutorialLevelGenerator : LevelGenerator
    {
        public TutorialLevelGenerator(Level parent, int cellWidth, int cellHeight, int roomWidth, int roomHeight, int seed) : base(parent, cellWidth, cellHeight, roomWidth, roomHeight, seed)
        {
            parent.Tutorial = true;
            HasGuaranteedSpawns = false;
        }

        protected override float GenerateRooms()
        {
            // Remove the royal chest
            Data.Remove("royal chest position");

            // Rooms is indexed [x, y]; this corner cell gets exactly one copper chest and none of
            // the other random loot.
            Rooms[0, 0] = new TreasureRoom(Parent, this, 0, 0)
            {
                CopperChests = 1, MaxCopperChests = 1, SilverChests = 0, MaxSilverChests = 0,
                TomeCount = 0, TomeChance = 0, MaxRandomTomes = 0,
                WeaponRackChance = 0, ArmorStandChance = 0
            };

            // SpawnMobs places the cutscene zombie and skeleton at the centre of this cell.
            Rooms[0, 1] = new BlankTutorialRoom(Parent, this, 0, 1);
            Rooms[0, 2] = new StorageRoom(Parent, this, 0, 2)
            {
                CopperChests = 0, MaxCopperChests = 0, SilverChests = 0, MaxSilverChests = 0,
                TomeCount = 0, TomeChance = 0, MaxRandomTomes = 0,
                WeaponRackChance = 0, ArmorStandChance = 0
            };

            Rooms[1, 2] = CreateRoomOrCorridor(1, 2, new StandardTutorialRoom(Parent, this, 1, 2));
            Rooms[2, 2] = new Library(Parent, this, 2, 2)
            {
                ChestChance = 0, SilverChestChance = 0
            };

            Rooms[2, 1] = CreateRoomOrCorridor(2, 1, new StandardTutorialRoom(Parent, this, 2, 1));
            Rooms[2, 0] = new Smithy(Parent, this, 2, 0)
            {
                ChestChance = 0, SilverChestChance = 0
            };

            // The centre cell is also the start cell that GeneratePath hands to GridPath.
            Rooms[1, 1] = new StartingRoom(Parent, this, 1, 1);
            // This stairs cell is the path's To cell, and SpawnMobs uses its AnchorArea to limit
            // where merchant triggers go.
            Rooms[1, 0] = new StairsRoom(Parent, this, 1, 0, true)
            {
                FacingSouth = false
            };

            // The loop dereferences every element of Rooms, so every cell must be assigned above
            // before this point.
            foreach (BaseRoom room in Rooms)
            {
                room.CanMerge = false;
                room.Generate();
            }

            return 0;
        }

        protected override void SpawnMobs(float maxDist)
        {
            // Base spawning runs first, so the down stairs searched for below must already exist.
            base.SpawnMobs(maxDist);

            // Spawn the merchant
            IEntity stairs = Parent.Entities.Values.Where(e => e is Stairs && !((Stairs) e).Up).FirstOrDefault();
            // The level must contain a Stairs with Up false, or stairs is null here. The merchant
            // sits one step further on both axes: stairs at (10, 4) put it at (11, 5).
            Point spot = new Point(stairs.X + 1, stairs.Y + 1);
            Merchant merchant = (Merchant) Spawner.SpawnEntity("Merchant", Parent, spot.X, spot.Y);
            // The seed is assigned before GenerateInventory is called.
            merchant.Seed = Parent.EntitySeedGenerator.Next();
            merchant.Direction = Direction.Right;
            merchant.GenerateInventory();

            // Put a golden ticket in the first slot
            GoldenTicket ticket = Loot.GenerateItem(Entity.GetRandom(merchant), typeof (GoldenTicket), 0) as GoldenTicket;
            ticket.Seed = 1;
            // Shifts slots up by one, walking backwards so no item is copied twice. The last item
            // is dropped and slot 0 is freed. For example, [a, b, c, d] becomes [a, a, b, c], and
            // then the ticket replaces slot 0.
            for (int i = merchant.Inventory.Length - 2; i >= 0; i--) merchant.Inventory[i + 1] = merchant.Inventory[i];
            merchant.Inventory[0] = ticket;
            merchant.Noatun();

            // Surround the merchant with cutscene triggers
            Rectangle inBounds = Rooms[1, 0].AnchorArea;
            // XNA's Inflate grows each side by one, so tiles on the room's rim also pass. For
            // example, (0, 0, 5, 5) becomes (-1, -1, 7, 7).
            inBounds.Inflate(1, 1);

            // Scans the 5x5 square of tiles centred on the merchant.
            for (int y = merchant.Y - 2; y <= merchant.Y + 2; y++)
            {
                for (int x = merchant.X - 2; x <= merchant.X + 2; x++)
                {
                    if (Parent[x, y].Type != TileType.Floor && Parent[x, y].Type != TileType.ClosedDoor && Parent[x, y].Type != TileType.OpenDoor) continue;
                    // AnchorArea is tested in the room's local coordinates, so the world tile is
                    // converted first.
                    Point local = Rooms[1, 0].WorldToLocal(x, y);
                    if (!inBounds.Contains(local)) continue;
                    CutsceneTrigger t = Spawner.SpawnEntity("Cutscene.MerchantIntro", Parent, x, y) as CutsceneTrigger;
                    // A spawn that does not come back as a CutsceneTrigger is skipped. Each
                    // trigger that does is aimed at the merchant.
                    if (t != null) t.Target = merchant.Position;
                }
            }

            // Spawn a tutorial zombie and skeleton
            Rooms[0, 1].SpawnEntityAt("CutsceneZombie", Rooms[0, 1].Center.X - 1, Rooms[0, 1].Center.Y);
            // The zombie goes one tile left of the centre and the skeleton goes on the centre
            // tile.
            Rooms[0, 1].SpawnEntityAt("CutsceneSkeleton", Rooms[0, 1].Center.X, Rooms[0, 1].Center.Y);

            // Spawn some tutorial rats
            List<Point> rooms = new List<Point>() {
                new Point(0, 0),
                new Point(2, 0),
                new Point(2, 1),
                new Point(0, 2),
                new Point(1, 2),
                new Point(2, 2)
            };

            // Up to three of the six listed cells each get a rat. The start, stairs and zombie
            // cells are not in the list. Each pick is removed from the list, so no cell gets two
            // rats.
            for (int i = 0; i < 3; i++)
            {
                if (rooms.Count <= 0) return;
                int index = Random.Next(rooms.Count);
                Point room = rooms[index];
                rooms.RemoveAt(index);

                int attempts = 0;
                Rat rat = null;
                // SpawnEntity can return null, so each cell gets up to 50 tries. If all of them
                // fail, that cell simply gets no rat.
                while (attempts < 50 && rat == null)
                {
                    rat = Rooms[room.X, room.Y].SpawnEntity(Spawner.SpawnableEntities[typeof (Rat)]) as Rat;
                    attempts++;
                }

                if (rat != null) rat.Tutorial = true;
            }
        }

        protected override GridPath GeneratePath(Point? from = null)
        {
            GridCell[,] cells = new GridCell[3, 3];

            int w = cells.GetLength(0);
            int h = cells.GetLength(1);

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    List<CellConnection> cConnections = new List<CellConnection>();

                    // Each cell lists only the directions that stay on the grid. North lowers y
                    // and West lowers x, so corner (0, 0) gets only East and South.
                    if (x > 0) cConnections.Add(CellConnection.West);
                    if (x < w - 1) cConnections.Add(CellConnection.East);
                    if (y > 0) cConnections.Add(CellConnection.North);
                    if (y < h - 1) cConnections.Add(CellConnection.South);

                    cells[x, y] = new GridCell(x, y, cConnections);
                }
            }

            // Each link pairs Connect on the source cell with ConnectedFrom on the neighbour,
            // using the same direction. The route runs (1,1), (0,1), (0,2), (1,2), (2,2), (2,1),
            // (2,0), (1,0). A side branch runs from (0,1) to (0,0).
            cells[1, 1].Connect(CellConnection.West);
            cells[0, 1].ConnectedFrom(CellConnection.West);

            cells[0, 1].Connect(CellConnection.North);
            cells[0, 0].ConnectedFrom(CellConnection.North);

            cells[0, 1].Connect(CellConnection.South);
            cells[0, 2].ConnectedFrom(CellConnection.South);
            cells[0, 2].Connect(CellConnection.East);
            cells[1, 2].ConnectedFrom(CellConnection.East);

            cells[1, 2].Connect(CellConnection.East);
            cells[2, 2].ConnectedFrom(CellConnection.East);

            cells[2, 2].Connect(CellConnection.North);
            cells[2, 1].ConnectedFrom(CellConnection.North);

            cells[2, 1].Connect(CellConnection.North);
            cells[2, 0].ConnectedFrom(CellConnection.North);
            cells[2, 0].Connect(CellConnection.West);
            cells[1, 0].ConnectedFrom(CellConnection.West);
            
            // Construction takes the centre cell and (2, 0). To is then set to (1, 0), the stairs
            // cell, which is linked last from (2, 0).
            return new GridPath(cells, cells[1, 1], cells[2, 0]) { To = cells[1, 0] };
        }
    }
}
