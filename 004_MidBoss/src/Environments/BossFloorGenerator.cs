using Galsavel.Framework;
using Galsavel.Framework.Random;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using System;
using MidBoss.Entities;
using MidBoss.Entities.CutsceneTriggers;
using MidBoss.Environments.Patterns;

namespace MidBoss.Environments
{
	/// <summary>
	/// Builds the boss floor as a 3x7 grid of 11x11 rooms. Column 1 runs from the stairs at the
	/// bottom (row 6) up to the void portal (row 0). Rows 4 and 5 also join side rooms to the east
	/// and west.
	/// </summary>
	public class BossFloorGenerator : LevelGenerator
	{
		public const int BossCellWidth = 3;
		public const int BossCellHeight = 7;
		public const int RoomSize = 11;
		
		public BossFloorGenerator(Level parent, int seed)
			: base(parent, BossCellWidth, BossCellHeight, RoomSize, RoomSize, seed)
		{
			HasGuaranteedSpawns = false;
			doorChance = 10.0;
		}
		
		protected override float GenerateRooms()
		{	
			// Register the position of the royal chest in advance.
			this.Data["royal chest position"] = new Point(2, 4);
			
			// Generate all rooms.
			for (var j = 0; j < CellHeight; j++) {
				for (var i = 0; i < CellWidth; i++) {
					// Every cell gets a corridor first so no cell is left null; the special rooms
					// below then overwrite their cells.
					Rooms[i, j] = new Corridor(Parent, this, i, j, 1);
				}
			}
			Rooms[1, 0] = new VoidPortalRoom(Parent, this, 1, 0);
			Rooms[1, 1] = new Corridor(Parent, this, 1, 1, 2);
			Rooms[1, 2] = new FinalBossRoom(Parent, this, 1, 2);
			Rooms[1, 3] = new PreFinalBossRoom(Parent, this, 1, 3);
			Rooms[1, 4] = new BlankTutorialRoom(Parent, this, 1, 4);
			Rooms[1, 5] = new BlankTutorialRoom(Parent, this, 1, 5);
			Rooms[1, 6] = new StairsRoom(Parent, this, 1, 6, false){ FacingSouth = true };
			Rooms[0, 4] = new Smithy(Parent, this, 0, 4);
			Rooms[0, 5] = new Library(Parent, this, 0, 5);
			Rooms[2, 4] = new TreasureRoom(Parent, this, 2, 4);
			Rooms[2, 5] = new StorageRoom(Parent, this, 2, 5);
			
			// Default settings for hallway corridors.
			for (var y = 0; y < CellHeight; y++) {
				for (var x = 0; x < CellWidth; x++) {
					// This default is applied to every room, so the overrides for the portal, boss
					// and antechamber rooms must come after this loop.
					Rooms[x, y].SetFloorPlan(new Rectangle(1, 2, 9, 7));
					Rooms[x, y].ConnectionPoint = Rooms[x, y].Translate(
						new Point(RoomWidth / 2, RoomHeight / 2));
				}
			}
			Rooms[1, 0].SetFloorPlan(new Rectangle(1, 1, 9, 9));
			Rooms[1, 2].SetFloorPlan(new Rectangle(0, 0, RoomSize, RoomSize));
			Rooms[1, 3].SetFloorPlan(new Rectangle(2, 0, 7, 10));
			
			// Now generate all rooms in place.
			foreach (var room in Rooms) {
				// Floor plans must stay at their set offsets, because the hallways below are cut
				// between room connection points.
				room.RandomizeFloorLocation = false;
				room.Generate();
			}
			
			// Generate horizontal hallways in these rooms.
			// 4 and 5 are the rows with the intermediate rooms,
			// the other rows are just straight lines.
			for (var j = 4; j <= 5; j++) {
				// Each side hallway is 5 tiles tall, 2 rows either side of the connection row.
				// Only wall or empty tiles are replaced, so floors already laid stay as they are.
				for (var y2 = -2; y2 <= 2; y2++) {
					var y = y2 + Rooms[0, j].ConnectionPoint.Value.Y;
					for (var x = Rooms[0, j].ConnectionPoint.Value.X;
					     x <= Rooms[2, j].ConnectionPoint.Value.X; x++) {
						if (Parent[x, y].Type == TileType.Wall
						    || Parent[x, y].Type == TileType.None) {
							Parent[x, y] = new Tile(TileType.Floor);
							// The outer rows of the band get a wall beyond them, but only where
							// there was wall or nothing.
							if (y2 == -2) {
								if (Parent[x, y - 1].Type == TileType.Wall
								    || Parent[x, y - 1].Type == TileType.None) {
									Parent[x, y - 1] = new Tile(TileType.Wall);
								}
							} else if (y2 == 2) {
								if (Parent[x, y + 1].Type == TileType.Wall
								    || Parent[x, y + 1].Type == TileType.None) {
									Parent[x, y + 1] = new Tile(TileType.Wall);
								}
							}
						}
					}
				}
			}
			return 1.0f;
		}

		public override void Generate(Point? from = null)
		{
			// Generates rooms and hallways in the level.
			base.Generate(from);
			
			var floor0 = Rooms[1, 0];
			var floor0Entry = floor0.Translate(floor0.AnchorArea);
			// Generate the path from the void portal to the boss room.
			for (var y = floor0Entry.Bottom; y < Rooms[1, 2].Translate(Rooms[1, 2].AnchorArea).Top; y++) {
				for (var x = RoomWidth; x < RoomWidth*2; x++) {
					if (Parent[x, y].IsWalkable) { // Hallway segment
						var tile = Parent[x, y];
						tile.Graphics = TileGraphic.StonePaver;
						Parent[x, y] = tile;
					}
				}
			}
			
			var doorNum = 0;
			// The three southernmost doors are taken bottom-up. Door 0 belongs to room (1,5), door
			// 1 to (1,4) and door 2 to (1,3).
			foreach (var door in Parent.FindEntities(typeof(Door))
			         .OrderByDescending(e => e.Y)
			         .Select(e => (Door)e)
			         .Take(3).SafeEnumerate()) {
				var room = doorNum == 0 ? Rooms[1, 5] : (doorNum == 1 ? Rooms[1, 4] : Rooms[1, 3]);
				// The height is stretched to reach one row below the door when the door lies below
				// the anchor area, but is never less than the anchor height.
				var roomStart = new Rectangle(
					room.TranslateX(room.AnchorArea.Left),
					room.TranslateY(room.AnchorArea.Top),
					room.AnchorArea.Width,
					Math.Max(door.Y + 1 - room.TranslateY(room.AnchorArea.Top),
					         room.AnchorArea.Height)
				);
				if (doorNum == 0) {
					// The first door is the entrance for the boss level.
					// Make sure the player spawns in a 3x3 area so that they
					// can't get stuck on a tight corner in the hallways.
					var portalPos = new Point(door.Position.X, door.Position.Y + 1);
					Point p = portalPos;
					for (var i = 0; i < 3; i++) {
						p.Y = portalPos.Y + i;
						if (Parent[p.X - 1, p.Y].IsWalkable
						    && Parent[p.X, p.Y].IsWalkable
						    && Parent[p.X + 1, p.Y].IsWalkable)
						{
							portalPos = p;
							break;
						}
					}
					Parent.Meta["respawnPortalPos"] = portalPos;
				}
				// Populate area past the door gate.
				var roomTop = room.TranslateY(room.AnchorArea.Top);
				var roomHeight = room.AnchorArea.Height;
				for (var yy = roomStart.Top; yy < roomStart.Bottom; yy++) {
					for (var xx = roomStart.Left; xx < roomStart.Right; xx++) {
						if (Parent[xx, yy].IsWalkable) {
							// Doors 0 and 1 get hold-the-line triggers and door 2 a
							// scared-skeleton trigger, one on each walkable tile.
							var type = doorNum == 2 ? "Cutscene.ScaredSkeleton" : "Cutscene.HoldTheLine";
							// Place cutscene triggers in these rooms.
							var trigger = Spawner.SpawnEntity(type, Parent, xx, yy);
							if (doorNum <= 1) {
								var htl = (HoldTheLineTrigger)trigger;
								htl.SceneIndex = doorNum;
								// The scene area spans the full level width, so the side rooms in
								// the same rows fall inside it.
								htl.SceneArea = new Rectangle(0, roomTop, Parent.TileWidth,
										roomHeight);
								// Record the mobiles inside the scene area.
								var key = "holdTheLineMobs" + doorNum;
								// The mob list is filled only once for each scene index, from the
								// mobiles present at that point. Later triggers for that index
								// reuse it.
								if (!Parent.Meta.ContainsKey(key)) {
									Parent.Meta[key] = new List<long>();
									foreach (var mobile in Parent.GetMobiles(
										htl.SceneArea.Left, htl.SceneArea.Top,
										htl.SceneArea.Width, htl.SceneArea.Height,
										false, true, false)) {
										Parent.Meta[key].Add(mobile.ID);
										((BossFloor)Parent)
											.AttachHTLDeathHandler(mobile);
									}
								}
							}
						}
					}
				}
				doorNum += 1;
			}
			
			// Turn doors into portcullises. Spawn void portals at the top.
			foreach (var e in Parent.FindEntities(typeof(Door)).SafeEnumerate()) {
				// Doors in the middle band become portcullises. Doors in the top band become void
				// portal cutscenes. Doors in the bottom band stay as doors.
				if (e.Y > Calc.Round(16.5) && e.Y < Parent.TileHeight - Calc.Round(16.5)) {
					// Portcullis
					Parent.UnloadEntity(e, true);
					var tile = Parent[e.X, e.Y];
					tile.Type = TileType.ClosedPortcullis;
					Parent[e.X, e.Y] = tile;
					var port = (Portcullis)Spawner.SpawnEntity(typeof(Portcullis), Parent, e.X, e.Y);
					port.Closed = true;
					// RoomHeight * 3 = 33, so only portcullises in grid rows 0 to 2 are tagged as
					// boss portcullises.
					if (port.Y < RoomHeight * 3) {
						port.Meta["bossPortcullis"] = true;
					}
				} else if (e.Y <= Calc.Round(16.5)) {
					// Void portal
					Spawner.SpawnEntity("Cutscene.VoidPortal", Parent, e.X, e.Y);
				}
			}

			// Prevent mobile entities from Meandering.
			foreach (var entity in Parent.Entities.Values) {
				// This covers every mobile in the level, including those spawned earlier in this
				// method.
				if (entity is IMobile mobile) {
					mobile.CanMeander = false;
				}
			}
		}

		/// <summary>
		/// A mob is accepted only if it is hostile and strictly more hazardous than a Skeleton. If
		/// Skeleton is not registered, any hostile mob passes.
		/// </summary>
		private bool ShouldSpawnMob(SpawnableEntity ent)
		{
			// Only spawn hostile mobs that are more hazardous than a Skeleton.
			if (!(Spawner.InstanceEntity(ent) is IMobile mob))
				return false;
			SpawnableEntity skelent;
			if (!Spawner.SpawnableEntities.TryGetValue(typeof(Skeleton), out skelent))
				skelent = null;
			return mob.BaseAggression != AggressionType.Friendly
				&& mob.BaseAggression != AggressionType.Neutral
				&& (skelent == null || ent.Hazard > skelent.Hazard);
		}
		
		protected override void SpawnMobs(float maxDist)
		{
			// The filter is attached only to the four side rooms.
			Rooms[0, 4].OnQueryMobForSpawning += ShouldSpawnMob;
			Rooms[0, 5].OnQueryMobForSpawning += ShouldSpawnMob;
			Rooms[2, 4].OnQueryMobForSpawning += ShouldSpawnMob;
			Rooms[2, 5].OnQueryMobForSpawning += ShouldSpawnMob;
			
			// Spawn mobs twice.
			for (var i = 0; i < 2; i++) {
				// Each side room runs its spawn pass twice.
				Rooms[0, 4].Spawn();
				Rooms[0, 5].Spawn();
				Rooms[2, 4].Spawn();
				Rooms[2, 5].Spawn();
			}
			
			// Spawn the warlock at the top center of the first hallway room.
			var warpoint = Rooms[1, 5].Translate(new Point(
				Rooms[1, 5].AnchorArea.Center.X,
				Rooms[1, 5].AnchorArea.Y));
			var warmob = Spawner.SpawnEntity("Warlock", Parent,
				warpoint.X, warpoint.Y);
			warmob.Direction = Direction.DownLeft;
			warmob.Seed = Parent.EntitySeedGenerator.Next();
			Parent.Meta["warlockID"] = warmob.ID;
			
			// Spawn the megataur at the top center of the second hallway room.
			var megapoint = Rooms[1, 4].Translate(new Point(
				Rooms[1, 4].AnchorArea.Center.X,
				Rooms[1, 4].AnchorArea.Y));
			var megtaur = Spawner.SpawnEntity("Megataur", Parent,
				megapoint.X, megapoint.Y);
			megtaur.Direction = Direction.DownLeft;
			megtaur.Seed = Parent.EntitySeedGenerator.Next();
			Parent.Meta["megataurID"] = megtaur.ID;
			
			// Spawn skeleton and zombie near the center of the antechamber.
			var point = Rooms[1, 3].Translate(Rooms[1, 3].Center);
			// The skeleton goes 1 left and 2 up from the antechamber centre, and the zombie 2
			// tiles east of it.
			point.X -= 1; point.Y -= 2;
			var skelpoint = point;
			skelpoint.X += 2;
			var skeleton = Spawner.SpawnEntity("CutsceneSkeleton", Parent,
				point.X, point.Y);
			skeleton.Direction = Direction.DownRight;
			skeleton.Seed = Parent.EntitySeedGenerator.Next();
			var zombie = Spawner.SpawnEntity("CutsceneZombie", Parent,
				skelpoint.X, skelpoint.Y);
			zombie.Direction = Direction.DownLeft;
			zombie.Seed = Parent.EntitySeedGenerator.Next();
			
			var chimpoint = Rooms[1, 2].Translate(Rooms[1, 2].Center);
			// Moves the chimera up from the centre to one row inside the top of the anchor area.
			chimpoint.Y -= Rooms[1, 2].AnchorArea.Height / 2 - 1;
			var chimera = Spawner.SpawnEntity("Chimera", Parent, chimpoint.X, chimpoint.Y);
			chimera.Direction = Direction.DownLeft;
			// The fixed seed keeps the chimera the same on every generation and takes no value
			// from EntitySeedGenerator.
			chimera.Seed = 1234567890;
		}
		
		protected override GridPath GeneratePath(Point? from = null)
		{
			var cells = new GridCell[CellWidth, CellHeight];
			var width = cells.GetLength(0);
			var height = cells.GetLength(1);
			
			for (int y = 0; y < height; ++y) {
				for (int x = 0; x < width; ++x) {
					var connections = new List<CellConnection>();
					cells[x, y] = new GridCell(x, y, connections);
				}
			}
			
			// Connect to door up top.
			for (int y = 0; y < height - 1; ++y) {
				cells[1, y + 1].Connect(CellConnection.North);
				cells[1, y].ConnectedFrom(CellConnection.North);
			}
			
			// Connect the two rows of intermediate rooms.
			for (int y = 4; y <= 5; ++y) {
				// Rows 4 and 5 are linked east across all three columns.
				for (int x = 0; x < width - 1; ++x) {
					cells[x, y].Connect(CellConnection.East);
					cells[x + 1, y].ConnectedFrom(CellConnection.East);
				}
			}
			
			// Connect cells together into a GridPath and return it.
			var path = new GridPath(cells, cells[1, 6], cells[1, 0]);
			return path;
		}
	}
}
