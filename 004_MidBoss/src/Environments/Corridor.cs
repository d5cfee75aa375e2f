/*
 * A room that carves a square brush around each connected tile and keeps the in-room tiles it
 * touched as spawn candidates. Generate must set the connection point before GetConnectionPoint is
 * used. Spawn then picks its locations from those carved tiles.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using Galsavel.Framework.IO;

namespace MidBoss.Environments
{
	public class Corridor : BaseRoom
	{
		int radius;
		List<Point> spawnableTiles;

		public Corridor(Level parent, LevelGenerator generator, int x, int y, int radius) : base(parent, generator, x, y)
		{
			this.radius = radius;

			spawnableTiles = new List<Point>();
		}

		public override void Generate()
		{
			if (!ConnectionPoint.HasValue)
				ConnectionPoint = new Point(TranslateX(Random.Next(Width / 4, (Width / 4) + (Width / 2) + 1)), TranslateY(Random.Next(Height / 4, (Height / 4) + (Height / 2) + 1)));
		}

		protected override void Connect(int x, int y, List<TileType> overwrites, List<Point> points, BaseRoom room)
		{
			// Radius 3 gives r = 2, a 5x5 square; radius 0 or 1 carves just the single tile.
			int r = Math.Max(radius - 1, 0);
			for (int y2 = -r; y2 <= r; y2++)
			{
				for (int x2 = -r; x2 <= r; x2++)
				{
					Point pos = new Point(x + x2, y + y2);
					base.Connect(pos.X, pos.Y, overwrites, points, room);
					// Subtracting TranslateX(0) and TranslateY(0) turns world coordinates into
					// room-relative ones.
					Point absPos = new Point(pos.X - TranslateX(0), pos.Y - TranslateY(0));
					if (absPos.X >= 0 && absPos.X < Width && absPos.Y >= 0 && absPos.Y < Height)
						spawnableTiles.Add(absPos);
				}
			}
		}

		public override Point GetConnectionPoint()
		{
			// Throws InvalidOperationException if Generate has not run yet.
			return ConnectionPoint.Value;
		}

		public override void Spawn()
		{
			// Radius 1 or less carves single-tile paths, so nothing is spawned there.
			if (radius <= 1)
				return;
			if (spawnableTiles.Count == 0)
				return;
			Spawn(Hazard / 3, false);
		}

		public override void AddDoors()
		{
		}

		protected override Point GetSpawnLocation()
		{
			if (spawnableTiles.Count == 0)
			{
				Log.WriteLine(LogType.Error, "GetSpawnLocation in Corridor (" + X + ", " + Y + ") had zero spawnable locations!");
				// (-1, -1) marks that no location exists.
				return new Point(-1, -1);
			}
			return spawnableTiles[Random.Next(spawnableTiles.Count)];
		}

		public int Radius
		{
			get { return radius; }
			set { radius = value; }
		}
	}
}
