/*
 * Builds a fixed three-by-three level rather than a random one: a BlankTutorialRoom in the middle,
 * StairsRoom cells directly above and below it, a CratefishKingRoom to the west, a StorageRoom to
 * the east and Corridor cells in the corners. GenerateRooms places and generates all nine rooms.
 * SpawnMobs then fills the middle room with the merchant and its cutscene triggers, and stores two
 * storage-room positions in the level's Meta. GeneratePath describes the same cross shape as a
 * path between the two stair cells.
 */
using Galsavel.Framework.Random;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MidBoss.Environments
{
    public class PostLichLevelGenerator : LevelGenerator
    {
        public PostLichLevelGenerator(Level parent, int cellWidth, int cellHeight, int roomWidth, int roomHeight, int seed)
            : base(parent, cellWidth, cellHeight, roomWidth, roomHeight, seed)
        {
            this.HasGuaranteedSpawns = false;
        }

        protected override float GenerateRooms()
        {
            // Clears any "royal chest position" entry left in Data before the fixed rooms are
            // built.
            this.Data.Remove("royal chest position");

            this.Rooms[0, 0] = new Corridor(this.Parent, this, 0, 0, 1);
            this.Rooms[2, 0] = new Corridor(this.Parent, this, 2, 0, 1);
            this.Rooms[0, 2] = new Corridor(this.Parent, this, 0, 2, 1);
            this.Rooms[2, 2] = new Corridor(this.Parent, this, 2, 2, 1);

            this.Rooms[1, 0] = new StairsRoom(this.Parent, this, 1, 0, true) { FacingSouth = true };
            this.Rooms[1, 1] = new BlankTutorialRoom(this.Parent, this, 1, 1);
            this.Rooms[1, 2] = new StairsRoom(this.Parent, this, 1, 2, false) { FacingSouth = true };
            this.Rooms[0, 1] = new CratefishKingRoom(this.Parent, this, 0, 1);
            this.Rooms[2, 1] = new StorageRoom(this.Parent, this, 2, 1);

            // All nine cells are assigned above, so this loop meets no null room; CanMerge is
            // cleared on each room before it generates.
            foreach (var room in this.Rooms)
            {
                room.CanMerge = false;
                room.Generate();
            }
            return 0;
        }

        protected override void SpawnMobs(float maxDist)
        {
            // The merchant
            var merchantPos = Rooms[1, 1].Translate(Rooms[1, 1].Center);
            // The merchant stands at the middle room's centre, converted to level coordinates by
            // Translate, and its seed is set before GenerateInventory runs.
            var merchant = (MidBoss.Entities.Merchant)MidBoss.Entities.Spawner.SpawnEntity("Merchant", Parent, merchantPos.X, merchantPos.Y);
            merchant.Seed = Parent.EntitySeedGenerator.Next();
            merchant.Direction = MidBoss.Direction.DownLeft;
            merchant.GenerateInventory();
            merchant.Noatun();

            // Merchant congrats cutscene
            var area = Rooms[1, 1].AnchorArea;
            // Walks the middle room's AnchorArea in level coordinates (Right and Bottom are
            // exclusive) and puts one congratulation trigger, aimed at the merchant's position, on
            // every floor or door tile; all other tile types are skipped.
            for (var y = Rooms[1, 1].TranslateY(area.Y); y < Rooms[1, 1].TranslateY(area.Bottom); ++y)
            {
                for (var x = Rooms[1, 1].TranslateX(area.X); x < Rooms[1, 1].TranslateX(area.Right); ++x)
                {
                    if (Parent[x, y].Type != TileType.Floor && Parent[x, y].Type != TileType.ClosedDoor && Parent[x, y].Type != TileType.OpenDoor)
                    {
                        continue;
                    }
                    var cutscene = MidBoss.Entities.Spawner.SpawnEntity("Cutscene.MerchantCongrats", Parent, x, y) as MidBoss.Entities.CutsceneTrigger;
                    if (cutscene != null)
                    {
                        cutscene.Target = merchant.Position;
                    }
                }
            }

            // Layer 2 skeletons and zombies
            var skeleDest = Rooms[2, 1].GetSpawnableLocation(100000);
            // Two positions are chosen in the east storage room and stored in Meta in level
            // coordinates. A crate sits on the first position while the second is searched and is
            // unloaded afterwards; when a search returns nothing, its Meta key is not written.
            MidBoss.Entities.IEntity placeholder = null;
            if (skeleDest.HasValue)
            {
                this.Parent.Meta["skeleDest"] = Rooms[2, 1].Translate(skeleDest.Value);
                placeholder = Rooms[2, 1].SpawnEntityAt("Crate", skeleDest.Value.X, skeleDest.Value.Y);
            }
            var zombieDest = Rooms[2, 1].GetSpawnableLocation(100000);
            if (zombieDest.HasValue)
            {
                this.Parent.Meta["zombieDest"] = Rooms[2, 1].Translate(zombieDest.Value);
            }
            if (placeholder != null)
            {
                this.Parent.UnloadEntity(placeholder, true);
            }
        }

        protected override GridPath GeneratePath(Point? from = null)
        {
            // The cells start with empty connection lists, and only the middle cell is linked to
            // its four neighbours, so the corners stay unconnected. The path runs from (1,2) to
            // (1,0), the two StairsRoom cells.
            var grid = new GridCell[3, 3];
            var width = grid.GetLength(0);
            var height = grid.GetLength(1);
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var connections = new List<CellConnection>();
                    grid[x, y] = new GridCell(x, y, connections);
                }
            }

            grid[1, 1].Connect(CellConnection.West);
            grid[0, 1].ConnectedFrom(CellConnection.West);

            grid[1, 1].Connect(CellConnection.East);
            grid[2, 1].ConnectedFrom(CellConnection.East);

            grid[1, 1].Connect(CellConnection.North);
            grid[1, 0].ConnectedFrom(CellConnection.North);

            grid[1, 1].Connect(CellConnection.South);
            grid[1, 2].ConnectedFrom(CellConnection.South);

            var path = new GridPath(grid, grid[1, 2], grid[1, 0]);
            return path;
        }
    }
}
