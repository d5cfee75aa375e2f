using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Microsoft.Xna.Framework;
using MidBoss.Entities;

namespace MidBoss.Environments
{
	public abstract class BaseRoom
	{
		public const double VarietyChance = 0.2;
		private static List<SpawnableEntity> _varietyMobs;

		private static void GetVarietyMobs()
		{
			_varietyMobs = Spawner.SpawnableEntities.Values.Where(spawn => spawn.Variety).ToList();
		}

		private static List<SpawnableEntity> varietyMobs
		{
			get
			{
				if (_varietyMobs != null) return _varietyMobs;
				GetVarietyMobs();
				return _varietyMobs;
			}
		}

		public event Func<SpawnableEntity, bool> OnQueryMobForSpawning;

		protected Level parent;
		protected LevelGenerator generator;
		private int x, y;
		private int hazard;

		protected Rectangle floorPlan;
		private Point? connectionPoint;

		// When Spawning some special mobs like Mimics, regular hazard spawns must ignore the Hazard of the Special Mobs.
		private int highestSpawnedHazard;

		private HashSet<DoorLocation> doors
		{
			get { return generator.DoorLocations; }
		}

		public BaseRoom(Level parent, LevelGenerator generator, int x, int y)
		{
			CanMerge = true;
			this.parent = parent;
			this.x = x;
			this.y = y;
			this.generator = generator;
			RandomizeFloorLocation = true;
		}

		public virtual void FinalizeRoom()
		{
		}

		public virtual void ConnectedToNeighbors()
		{
		}

#region Tile Reservation

		public virtual void ReserveTile(Point position)
		{
			generator.ReserveTile(Translate(position));
		}

		public virtual void UnreserveTile(Point position)
		{
			generator.UnreserveTile(Translate(position));
		}

		public virtual bool IsReserved(Point position)
		{
			return generator.IsReserved(Translate(position));
		}

		public virtual bool IsOpenTile(Point position)
		{
			return CanSpawnMobile(position);
		}

#endregion

		public virtual bool CanSpawnMobile(Point position)
		{
			return this[position.X, position.Y].IsWalkable &&
			       !parent.HasBlockers(TranslateX(position.X), TranslateY(position.Y), 1, 1, false, false, true);
		}

		public List<Cluster> SpawnClusters(Type type, Random random, int maxClusters, Rectangle? rect = null)
		{
			return SpawnClusters(type, random.Next(maxClusters), rect: rect);
		}

		public List<Cluster> SpawnClusters(Type type, int clusterCount, int maxAttempts = 100, Rectangle? rect = null)
		{
			int clusters = 0;
			int failures = 0;

			List<Cluster> result = new List<Cluster>();

			while (clusters < clusterCount && failures < maxAttempts)
			{
				failures++;

				Point pos;
				if (rect.HasValue)
				{
					int tempX = Random.Next(rect.Value.X, rect.Value.Right);
					int tempY = Random.Next(rect.Value.Y, rect.Value.Bottom);
					pos = new Point(tempX, tempY);
				}
				else
				{
					pos = GetSpawnLocation();
				}

				if (pos.X < 0 || pos.Y < 0 || pos.X >= Width || pos.Y >= Height)
				{
					break;
				}

				if (this[pos.X, pos.Y].Type != TileType.Stairs && !IsReserved(pos) &&
				    DecoPlacer.IsValidCase(pos, IsOpenTile))
				{
					Cluster cluster = Activator.CreateInstance(type, this, pos) as Cluster;
					if (cluster != null && cluster.TryAnchor())
					{
						cluster.Start();
						while (!cluster.Decorate()) ;
						clusters++;
						result.Add(cluster);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Sets the floor plan for this room.
		/// </summary>
		/// <param name="rect">The rectangle to use for the floor plan,
		/// or Rectangle.Empty to have it random.</param>
		public void SetFloorPlan(Rectangle rect)
		{
			this.floorPlan = rect;
		}

		/// <summary>
		/// Perform content creation for the room.
		/// This includes but currently isn't limited to rare chest placement.
		/// </summary>
		public virtual void CreateContent()
		{
			object obj;
			if (parent.Generator.Data.TryGetValue("royal chest position", out obj))
			{
				Point? position = obj as Point?;
				if (position.HasValue && position.Value == new Point(X, Y))
				{
					SpawnClusters(typeof(RoyalChestCluster), 1, 1000);
				}
			}
		}
		
		/// <summary>
		/// Perform the level generation for this room.
		/// </summary>
		public virtual void Decorate()
		{
		}

		#region Fill Implementation

		/// <summary>
		/// Fills the level at the specified coordinate with the specified tile graphic, as long as the tile is the specified type.
		/// </summary>
		/// <param name="x">The X coordinate to fill at.</param>
		/// <param name="y">The Y coordinate to fill at.</param>
		/// <param name="overwriteType">The type of tile to overwrite the tile with</param>
		/// <param name="graphic">The tile graphic information.</param>
		public void FillToType(int x, int y, TileType overwriteType, TileGraphic graphic)
		{
			FillToType(new Rectangle(x, y, 1, 1), overwriteType, graphic);
		}

		/// <summary>
		/// Fills the level at the specified coordinate with the specified tile graphic, as long as the tile is the specified type.
		/// </summary>
		/// <param name="x">The X coordinate to fill at.</param>
		/// <param name="y">The Y coordinate to fill at..</param>
		/// <param name="overwriteType">The type of tile to overwrite the tile with.</param>
		/// <param name="pattern">The tile graphic information.</param>
		public void FillToType(int x, int y, TileType overwriteType, FillPattern pattern)
		{
			FillToType(new Rectangle(x, y, 1, 1), overwriteType, pattern);
		}

		/// <summary>
		/// Fills the level at the specified rectangle with the specified tile graphic, as long as the tile is the specified type.
		/// </summary>
		/// <param name="rect">The rectangle to fill at.</param>
		/// <param name="overwriteType">The type of tile to overwrite the tile with.</param>
		/// <param name="graphic">The tile graphic information.</param>
		public void FillToType(Rectangle rect, TileType overwriteType, TileGraphic graphic)
		{
			FillToType(rect, overwriteType, new Patterns.DefaultPattern(graphic));
		}

		/// <summary>
		/// Fills a rectangular area upon the specified level to the specified type, specified the filling pattern type.
		/// </summary>
		/// <param name="rect">The rectangular area to fill.</param>
		/// <param name="overwriteType">The type of tile to overwrite each tile with.</param>
		/// <param name="pattern">The filling pattern to use.</param>
		public void FillToType(Rectangle rect, TileType overwriteType, FillPattern pattern)
		{
			for (int x = rect.Left; x < rect.Right; x++)
			{
				for (int y = rect.Top; y < rect.Bottom; y++)
				{
					Tile tile = new Tile(overwriteType);
					TileGraphic? graphic = pattern.Get(TranslateX(x), TranslateY(y));

					if (graphic != null)
					{
						tile.Graphics = graphic.Value;
						this[x, y] = tile;
					}
				}
			}
		}

		/// <summary>
		/// Fills the level at the specified coordinate with the specified tile graphic, as long as the tile is the specified type.
		/// </summary>
		/// <param name="x">The X coordinate to fill at.</param>
		/// <param name="y">The Y coordinate to fill at..</param>
		/// <param name="matchType">The type of tile that must currently be present to overwrite the tile.</param>
		/// <param name="graphic">The tile graphic information.</param>
		public void Fill(int x, int y, TileType matchType, TileGraphic graphic)
		{
			Fill(new Rectangle(x, y, 1, 1), matchType, graphic);
		}

		/// <summary>
		/// Fills the level at the specified coordinate with the specified tile graphic, as long as the tile is the specified type.
		/// </summary>
		/// <param name="x">The X coordinate to fill at.</param>
		/// <param name="y">The Y coordinate to fill at..</param>
		/// <param name="matchType">The type of tile that must currently be present to overwrite the tile.</param>
		/// <param name="pattern">The tile graphic information.</param>
		public void Fill(int x, int y, TileType matchType, FillPattern pattern)
		{
			Fill(new Rectangle(x, y, 1, 1), matchType, pattern);
		}

		/// <summary>
		/// Fills the level at the specified rectangle with the specified tile graphic, as long as the tile is the specified type.
		/// </summary>
		/// <param name="rect">The rectangle to fill at.</param>
		/// <param name="matchType">The type of tile that must currently be present to overwrite the tile.</param>
		/// <param name="graphic">The tile graphic information.</param>
		public void Fill(Rectangle rect, TileType matchType, TileGraphic graphic)
		{
			Fill(rect, matchType, new Patterns.DefaultPattern(graphic));
		}

		/// <summary>
		/// Fills a rectangular area upon the specified level to the specified type, specified the filling pattern type.
		/// </summary>
		/// <param name="rect">The rectangular area to fill.</param>
		/// <param name="matchType">The specified type of tile to match each tile against for overwriting.</param>
		/// <param name="pattern">The filling pattern to use.</param>
		public void Fill(Rectangle rect, TileType matchType, FillPattern pattern)
		{
			for (int x = rect.Left; x < rect.Right; x++)
			{
				for (int y = rect.Top; y < rect.Bottom; y++)
				{
					Tile original = this[x, y];
					TileGraphic? graphic = pattern.Get(TranslateX(x), TranslateY(y));
					if (original.Type == matchType && graphic != null)
					{
						original.Graphics = graphic.Value;
						this[x, y] = original;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Generates the initial room.
		/// </summary>
		public virtual void Generate()
		{
			bool royal = false;
			object obj;
			if (parent.Generator.Data.TryGetValue("royal chest position", out obj))
			{
				Point? position = obj as Point?;
				if (position.HasValue && position.Value == new Point(X, Y))
				{
					royal = true;
				}
			}

			bool merge = !royal && CanMerge;

			if (floorPlan.IsEmpty)
				floorPlan = new Rectangle(0, 0, Random.Next(Width / 2, Math.Max(Width / 2 + 1, merge ? Width + 1 : Width - 1)),
					Random.Next(Height / 2, Math.Max(Height / 2 + 1, merge ? Height + 1 : Height - 1)));

			if (RandomizeFloorLocation)
			{
				if (merge)
				{
					floorPlan.Location = new Point(Random.Next(Width - floorPlan.Width + 1), Random.Next(Height - floorPlan.Height + 1));
				}
				else
				{
					if (Width - floorPlan.Width > 1 && Height - floorPlan.Height > 1)
					{
						floorPlan.Location = new Point(Random.Next(1, Width - floorPlan.Width),
							Random.Next(1, Height - floorPlan.Height));
					}
					else
					{
						floorPlan.Location = new Point(Random.Next(Width - floorPlan.Width + 1), Random.Next(Height - floorPlan.Height + 1));

						Log.WriteLine(LogType.Warning, "Invalid non merging room with custom floor plan detected!");
					}
				}
			}

			// Generate the room according to the floor plan and bounds.
			for (int y = floorPlan.Y - 1; y < floorPlan.Bottom + 1; y++)
			{
				for (int x = floorPlan.X - 1; x < floorPlan.Right + 1; x++)
				{
					// If x and y are equal to the floor plan's edges, then either make it a floor or a wall.
					if (x == floorPlan.X - 1 || x == floorPlan.Right || y == floorPlan.Y - 1 || y == floorPlan.Bottom)
					{
						if (this[x, y].Type != TileType.Floor)
						{
							// generate wall
							this[x, y] = new Tile(TileType.Wall);
						}
					}
					else
					{
						// Floor
						this[x, y] = new Tile(TileType.Floor);
					}
				}
			}
		}

		/// <summary>
		/// Adds doors to the room.
		/// </summary>
		public virtual void AddDoors()
		{
			int x, y;

			List<int> xPool = Enumerable.Range(floorPlan.Left, floorPlan.Width).ToList();
			List<int> xLPool = Enumerable.Range(floorPlan.Left, floorPlan.Width).ToList();
			List<int> yPool = Enumerable.Range(floorPlan.Top, floorPlan.Height).ToList();
			List<int> yLPool = Enumerable.Range(floorPlan.Top, floorPlan.Height).ToList();

			// 0 for large, 1 for small
			for (int attempt = 0; attempt < 2; attempt++)
			{
				bool large = attempt == 0;

				y = floorPlan.Top - 1;

				var xPoolTemp = xPool;

				for (int i = xPoolTemp.Count - 1; i >= 0; i--)
				{
					Point pos;
					if (CheckDoorY(xPoolTemp[i], y, out pos, large))
					{
						doors.Add(new DoorLocation(Translate(pos), true));

						if (large)
						{
							if (i + 1 < xPoolTemp.Count)
								xPoolTemp.RemoveAt(i + 1);

							xPoolTemp.RemoveAt(i);

							if (i - 1 >= 0)
							{
								xPoolTemp.RemoveAt(i - 1);
								i--;
							}
						}
						else
						{
							xPoolTemp.RemoveAt(i);
						}
					}
				}

				y = floorPlan.Bottom;

				var xLPoolTemp = xLPool;
				for (int i = xLPoolTemp.Count - 1; i >= 0; i--)
				{
					Point pos;
					if (CheckDoorY(xLPoolTemp[i], y, out pos, large))
					{
						doors.Add(new DoorLocation(Translate(pos), true));

						if (large)
						{
							if (i + 1 < xLPoolTemp.Count)
								xLPoolTemp.RemoveAt(i + 1);

							xLPoolTemp.RemoveAt(i);

							if (i - 1 >= 0)
							{
								xLPoolTemp.RemoveAt(i - 1);
								i--;
							}
						}
						else
						{
							xLPoolTemp.RemoveAt(i);
						}
					}
				}

				x = floorPlan.Left - 1;

				var yPoolTemp = yPool;
				for (int i = yPoolTemp.Count - 1; i >= 0; i--)
				{
					Point pos;
					if (CheckDoorX(x, yPoolTemp[i], out pos, large))
					{
						doors.Add(new DoorLocation(Translate(pos), false));

						if (large)
						{
							if (i + 1 < yPoolTemp.Count)
								yPoolTemp.RemoveAt(i + 1);

							yPoolTemp.RemoveAt(i);

							if (i - 1 >= 0)
							{
								yPoolTemp.RemoveAt(i - 1);
								i--;
							}
						}
						else
						{
							yPoolTemp.RemoveAt(i);
						}
					}
				}

				x = floorPlan.Right;

				var yLPoolTemp = yLPool;
				for (int i = yLPoolTemp.Count - 1; i >= 0; i--)
				{
					Point pos;
					if (CheckDoorX(x, yLPoolTemp[i], out pos, large))
					{
						doors.Add(new DoorLocation(Translate(pos), false));

						if (large)
						{
							if (i + 1 < yLPoolTemp.Count)
								yLPoolTemp.RemoveAt(i + 1);

							yLPoolTemp.RemoveAt(i);

							if (i - 1 >= 0)
							{
								yLPoolTemp.RemoveAt(i - 1);
								i--;
							}
						}
						else
						{
							yLPoolTemp.RemoveAt(i);
						}
					}
				}
			}
		}

		protected virtual bool CheckDoorY(int x, int y, out Point doorPos, bool large)
		{
			doorPos = Point.Zero;

			Tile tile1 = this[x, y];
			if (!tile1.IsWalkable) return false;

			if (large)
			{
				Tile tile2 = this[x - 2, y];
				if (tile2.IsWalkable) return false;
				Tile tile3 = this[x + 2, y];
				if (tile3.IsWalkable) return false;
				Tile tile4 = this[x - 1, y];
				if (!tile4.IsWalkable) return false;
				Tile tile5 = this[x + 1, y];
				if (!tile5.IsWalkable) return false;
			}
			else
			{
				Tile tile2 = this[x - 1, y];
				if (tile2.IsWalkable) return false;

				Tile tile6 = this[x + 1, y];
				if (tile6.IsWalkable) return false;
			}

			if (IsReserved(new Point(x, y))) return false;
			doorPos = new Point(x, y);
			return true;
		}

		protected virtual bool CheckDoorX(int x, int y, out Point doorPos, bool large)
		{
			doorPos = Point.Zero;

			Tile tile1 = this[x, y];
			if (!tile1.IsWalkable) return false;

			if (large)
			{
				Tile tile2 = this[x, y - 2];
				if (tile2.IsWalkable) return false;
				Tile tile3 = this[x, y + 2];
				if (tile3.IsWalkable) return false;
				Tile tile4 = this[x, y - 1];
				if (!tile4.IsWalkable) return false;
				Tile tile5 = this[x, y + 1];
				if (!tile5.IsWalkable) return false;
			}
			else
			{
				Tile tile2 = this[x, y - 1];
				if (tile2.IsWalkable) return false;

				Tile tile6 = this[x, y + 1];
				if (tile6.IsWalkable) return false;
			}

			if (IsReserved(new Point(x, y))) return false;
			doorPos = new Point(x, y);
			return true;
		}

		public virtual Point GetConnectionPoint()
		{
			if (!connectionPoint.HasValue)
			{
				connectionPoint = new Point(TranslateX(floorPlan.Right + 1 > floorPlan.X - 1 ? Random.Next(floorPlan.X + 1, floorPlan.Right - 1) : floorPlan.X),
					TranslateY(floorPlan.Bottom + 1 > floorPlan.Y - 1 ? Random.Next(floorPlan.Y + 1, floorPlan.Bottom - 1) : floorPlan.Y));
			}
			return connectionPoint.Value;
		}

		/// <summary>
		/// Connects this room to another room
		/// </summary>
		/// <param name="room"></param>
		public void ConnectTo(BaseRoom room)
		{
			var from = GetConnectionPoint();
			var to = room.GetConnectionPoint();

			var types = new List<TileType>
			{
				TileType.Wall,
				TileType.None
			};

			var points = new List<Point>();

			if (Random.NextDouble() < .5)
			{
				ConnectX(from.Y, from, to, types, points, room);
				ConnectY(to.X, from, to, types, points, room);
			}
			else
			{
				ConnectY(from.X, from, to, types, points, room);
				ConnectX(to.Y, from, to, types, points, room);
			}

			foreach (var p in points)
			{
				for (int y = -1; y <= 1; y++)
				{
					for (int x = -1; x <= 1; x++)
					{
						if (x == 0 && y == 0)
							continue; // Don't self-override.

						if (p.X + x >= 0 && p.X + x < parent.TileWidth && p.Y + y >= 0 && p.Y + y < parent.TileHeight)
						{
							if (parent[p.X + x, p.Y + y].Type == TileType.None)
							{
								parent[p.X + x, p.Y + y] = new Tile(TileType.Wall);
							}
						}
					}
				}
			}
		}

		private void ConnectX(int y, Point from, Point to, List<TileType> overwrites, List<Point> points, BaseRoom room)
		{
			for (int x = from.X; to.X > from.X ? x <= to.X : x >= to.X; )
			{
				Connect(x, y, overwrites, points, room);

				if (to.X > from.X)
					x++;
				else
					x--;
			}
		}

		private void ConnectY(int x, Point from, Point to, List<TileType> overwrites, List<Point> points, BaseRoom room)
		{
			for (int y = from.Y; to.Y > from.Y ? y <= to.Y : y >= to.Y; )
			{

				Connect(x, y, overwrites, points, room);


				if (to.Y > from.Y)
					y++;
				else
					y--;
			}
		}

		protected virtual void Connect(int x, int y, List<TileType> overwrites, List<Point> points, BaseRoom room)
		{
			if (x >= 1 && x < parent.TileWidth - 1 && y >= 1 && y < parent.TileHeight - 1)
			{
				if (overwrites.Contains(parent[x, y].Type))
				{
					parent[x, y] = new Tile(TileType.Floor);
				}

				points.Add(new Point(x, y));
			}
		}

		/// <summary>
		/// Translates the local coordinates to the global coordinates.
		/// </summary>
		public Point Translate(Point pos)
		{
			return new Point(TranslateX(pos.X), TranslateY(pos.Y));
		}

		/// <summary>
		/// Translates the local rectangle to the global coordinates.
		/// </summary>
		public Rectangle Translate(Rectangle rect)
		{
			return new Rectangle(TranslateX(rect.X), TranslateY(rect.Y), rect.Width, rect.Height);
		}

		public int TranslateX(int x)
		{
			return (X * Width) + x + 1;
		}

		public int TranslateY(int y)
		{
			return (Y * Height) + y + 1;
		}

		public Point WorldToLocal(int x, int y)
		{
			return new Point((x - 1) - (X * Width), (y - 1) - (Y * Height));
		}

		public Point WorldToLocal(Point pos)
		{
			return WorldToLocal(pos.X, pos.Y);
		}

		public virtual Point Center
		{
			get
			{
				return new Point(floorPlan.X + (floorPlan.Width / 2), floorPlan.Y + (floorPlan.Height / 2));
			}
		}

		/// <summary>
		/// Sets the hazard of this room according to the distance to the generator's starting room.
		/// </summary>
		/// <param name="maxDist">The maximum distance between the rooms.</param>
		public void SetHazard(float maxDist)
		{
			SetHazard(parent.BaseHazard, maxDist);
		}

		public virtual void SetHazard(int baseHazard, float maxDist)
		{
			float dist = (new Vector2(X, Y) - new Vector2(generator.From.X, generator.From.Y)).Length();
			SetHazard(Calc.Round((dist / maxDist) * 2.5 + baseHazard + 0.25));
		}

		/// <summary>
		/// Sets the hazard of this room.
		/// </summary>
		/// <param name="hazard">The hazard to use.</param>
		public void SetHazard(int hazard)
		{
			this.hazard = hazard;
		}

		/// <summary>
		/// Spawns the mobs in this room
		/// Uses the Room's Hazard property
		/// </summary>
		public virtual void Spawn()
		{
			Spawn(hazard);
		}

		protected void Spawn(int maxHazard, bool spawnLts = true)
		{
			SpawnInto(maxHazard, null);

			if (spawnLts)
				SpawnLts(null);
		}

		protected virtual void SpawnLts(Rectangle? area)
		{
			// Lieutenants possibly get spawned.

			// Max lieutenants: 3
			// 25% chance of 1 lt
			// VarietyChance chance of 2 lt
			// 10% chance of 3 lt
			if (generator.LtRandom.NextDouble() < 0.25)
				SpawnLts(1, area);
			if (generator.LtRandom.NextDouble() < VarietyChance)
				SpawnLts(2, area);
			if (generator.LtRandom.NextDouble() < 0.1)
				SpawnLts(3, area);
		}

		public void SpawnLts(int count, Rectangle? area = null)
		{
			int minHazard, maxHazard;

			int hazard = Hazard - 2;

			switch (count)
			{
				case 1:
					minHazard = (hazard * 67) / 100;
					maxHazard = (hazard * 100) / 100;
					break;
				case 2:
					minHazard = (hazard * 40) / 100;
					maxHazard = (hazard * 70) / 100;
					break;
				default:
					minHazard = (hazard * 20) / 100;
					maxHazard = (hazard * 50) / 100;
					break;
			}

			if (maxHazard < minHazard)
				maxHazard = minHazard;

			var validMobs = this.QueryValidMobList().Where(s => s.Hazard >= minHazard && s.Hazard <= maxHazard).ToList();
			if (validMobs.Count == 0)
				return;

			var mobsByHazard = validMobs.Select(s => s.Hazard).ToList();
			minHazard = mobsByHazard.Min();
			maxHazard = mobsByHazard.Max();

			for (int i = 0; i < count; i++)
			{

				double p = 1 - (Engine.Settings.RoomSize / 11d);
				if (count == 1) p /= 2;
				else if (count > 2) p *= 1.5;

				if (generator.LtRandom.NextDouble() < 1 - p)
				{
					int bhazard = mobsByHazard[generator.LtRandom.Next(mobsByHazard.Count)];

					var spawns = validMobs.Where(s => s.Hazard == bhazard).ToList();

					int sindex = generator.LtRandom.Next(spawns.Count);

					var spawn = spawns[sindex];

					if (((IMobile) spawn.Spawn()).AggroType == AggressionType.Neutral)
					{
						SpawnEntity(spawn, area);

						Log.WriteLine("Spawned " + spawn.Name + " lieutenant in room at " + X + "," + Y);
					}
				}
			}
		}

		protected void SpawnInto(int maxHazard, Rectangle? area, bool spawnLts = true)
		{
			maxHazard += Calc.Round(generator.Random.NextDouble() * 2 - 1);

			var validMobs = this.QueryValidMobList();
			if (validMobs.Count == 0)
				return;

			while (maxHazard > 0)
			{
				int index = Random.Weighted(validMobs.Count, 2, true);

				SpawnableEntity spawn = validMobs[index];

				if (spawn.Hazard <= 2 && Random.NextDouble() < VarietyChance)
				{
					var varieties = varietyMobs.Where(vm => OnQueryMobForSpawning == null || OnQueryMobForSpawning(vm)).ToList();

					if (parent.Floor == 1 && generator.From != null)
					{
						float dist = (new Vector2(X, Y) - new Vector2(generator.From.X, generator.From.Y)).Length();
						if (dist <= 1)
						{
							for (int i = varieties.Count - 1; i >= 0; i--)
							{
								if (((IMobile) varieties[i].Spawn()).AggroType == AggressionType.Neutral)
								{
									varieties.RemoveAt(i);
								}
							}
						}
					}

					if (varieties.Count > 0)
					{
						index = Random.Next(varieties.Count);
						spawn = varieties[index];
					}
				}

				SpawnEntity(spawn, area);

				maxHazard -= spawn.Hazard;
				highestSpawnedHazard = Math.Max(highestSpawnedHazard, spawn.Hazard);
			}
		}

		public virtual List<SpawnableEntity> QueryValidMobList()
		{
			return QueryValidMobList(hazard, OnQueryMobForSpawning);
		}

		public static List<SpawnableEntity> QueryValidMobList(int hazard, Func<SpawnableEntity, bool> onQueryMobForSpawning = null)
		{
			var validMobs = from ent in Spawner.SpawnableEntities.Values
							where ent.Hazard > 0 && ent.Hazard <= hazard && ent.Special == false &&
							(onQueryMobForSpawning == null ? true : onQueryMobForSpawning(ent))
							select ent;

			return validMobs.ToList();
		}

		public IEntity SpawnEntity(SpawnableEntity entity, Rectangle? area = null)
		{
			for (int i = 0; i < 30; i++)
			{
				Point pos;
				if (area != null)
				{
					int tempX = Random.Next(area.Value.X, area.Value.Right);
					int tempY = Random.Next(area.Value.Y, area.Value.Bottom);
					pos = new Point(tempX, tempY);
				}
				else
				{
					pos = GetSpawnLocation();
				}

				if (pos.X > -1 && pos.Y > -1 && CanSpawnMobile(pos))
				{
					Tile tile = this[pos.X, pos.Y];
					if (tile.Type != TileType.Stairs && this[pos.X, pos.Y].Type != TileType.ClosedDoor)
					{
						IEntity e = Spawner.SpawnEntity(entity, parent, TranslateX(pos.X), TranslateY(pos.Y), null, true);
						e.Seed = parent.EntitySeedGenerator.Next();
						return e;
					}
				}
			}

			return null;
		}

		public IEntity SpawnEntityAt(string name, int x, int y)
		{
			IEntity e = Spawner.SpawnEntity(name, parent, TranslateX(x), TranslateY(y), null, true);
			e.Seed = parent.EntitySeedGenerator.Next();
			return e;
		}

		public Point? GetSpawnableLocation(int attempts = 10000)
		{
			for (int i = 0; i < attempts; i++)
			{
				Point pos = GetSpawnLocation();

				if (CanSpawnMobile(pos))
				{
					Tile tile = this[pos.X, pos.Y];
					if (tile.Type != TileType.Stairs && this[pos.X, pos.Y].Type != TileType.ClosedDoor)
					{
						return pos;
					}
				}
			}

			return null;
		}

		protected virtual Point GetSpawnLocation()
		{
			int tempX = Random.Next(floorPlan.X, floorPlan.Right);
			int tempY = Random.Next(floorPlan.Y, floorPlan.Bottom);

			return new Point(tempX, tempY);
		}

		public int Width { get { return generator.RoomWidth; } }
		public int Height { get { return generator.RoomHeight; } }

		public int X { get { return x; } }
		public int Y { get { return y; } }

		public int Hazard { get { return hazard; } }

		public Random Random { get { return generator.Random; } }

		public Level Parent { get { return parent; } }

		public Tile this[int x, int y]
		{
			get { return parent[TranslateX(x), TranslateY(y)]; }
			set { parent[TranslateX(x), TranslateY(y)] = value; }
		}

		public bool CanMerge { get; set; }

		public Rectangle AnchorArea
		{
			get { return floorPlan; }
		}

		public Point? ConnectionPoint
		{
			get { return connectionPoint; }
			set
			{
				connectionPoint = value;
			}
		}

		public bool RandomizeFloorLocation { get; set; }
	}
}
