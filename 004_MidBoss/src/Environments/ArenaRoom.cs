/*
 * Builds a sealed arena: a square stone floor with odd sides, an adamantine chest at its centre,
 * and a closed portcullis on each floor tile in the ring just outside that floor. References to
 * the portcullises are stored in the chest's Meta under "portcullises". The floor stays reserved
 * except while smears spawn in Decorate, and FinalizeRoom sets every portcullis to open after the
 * base step.
 */
using System;
using System.Linq;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;

namespace MidBoss.Environments
{
	public class ArenaRoom : BaseRoom
	{
		AdamantineChest chest;
		System.Collections.Generic.List<Portcullis> portcullises = new System.Collections.Generic.List<Portcullis>();

		public ArenaRoom(Level parent, LevelGenerator generator, int x, int y)
			: base(parent, generator, x, y)
		{
			CanMerge = false;
		}

		public override void Generate()
		{
			// Random.Next leaves out its upper bound, so the side is 7 to RoomSize - 3 and even
			// values become odd. With RoomSize 16, a roll of 12 becomes 11 or 13, and a roll of 13
			// stays 13. Rooms too small for this use RoomSize - 2.
			if ((Engine.RoomSize - 2) > 7)
			{
				var size = Random.Next(7, Engine.RoomSize - 2);
				if (size % 2 == 0)
				{
					if (size >= Engine.RoomSize - 3)
					{
						size--;
					}
					else
					{
						size += Random.NextDouble() < 0.5 ? -1 : 1;
					}
				}
				SetFloorPlan(new Rectangle(0, 0, size, size));
			}
			else
				SetFloorPlan(new Rectangle(0, 0, Engine.RoomSize - 2, Engine.RoomSize - 2));

			base.Generate();
		}

		public override void CreateContent()
		{
			base.CreateContent();
		}

		public override void ConnectedToNeighbors()
		{
			Fill(floorPlan, TileType.Floor, TileGraphic.Stone);
			var origin = new Point(floorPlan.X + floorPlan.Width / 2, floorPlan.Y + floorPlan.Height / 2);
			var spawnArea = Translate(floorPlan);
			chest = (AdamantineChest)SpawnEntityAt("Adamantine chest", origin.X, origin.Y);
			chest.Direction = Random.NextDouble() < 0.5 ? Direction.DownLeft : Direction.DownRight;
			chest.SpawnArea = spawnArea;
			Fill(new Rectangle(origin.X - 1, origin.Y - 1, 3, 3), TileType.Floor, TileGraphic.StonePaver);

			foreach (var tile in floorPlan.Positions())
				ReserveTile(tile);

			// The loops walk a rectangle one tile larger than the floor on every side and act only
			// on its outer ring. Each floor tile there gets a closed portcullis and a door
			// location, and is reserved together with its two neighbours along the crossing
			// direction.
			for (int y = floorPlan.Top - 1; y < floorPlan.Bottom + 1; y++)
			{
				for (int x = floorPlan.Left - 1; x < floorPlan.Right + 1; x++)
				{
					if (x == floorPlan.Left - 1 || x == floorPlan.Right ||
						y == floorPlan.Top - 1 || y == floorPlan.Bottom)
					{
						if (this[x, y].Type == TileType.Floor)
						{
							// origDir is true on the left and right sides for rows Top to Bottom -
							// 2. Those portcullises face DownRight, and their door location gets
							// false.
							var origDir = y >= floorPlan.Top && y < floorPlan.Bottom - 1;
							var portcullis = (Portcullis)SpawnEntityAt("Portcullis", x, y);
							portcullis.Closed = true;
							portcullises.Add(portcullis);
							generator.DoorLocations.Add(new DoorLocation(Translate(new Point(x, y)), !origDir));
							ReserveTile(new Point(x, y));
							if (origDir) portcullis.Direction = Direction.DownRight;
							if (x == floorPlan.Left - 1 || x == floorPlan.Right)
							{
								ReserveTile(new Point(x - 1, y));
								ReserveTile(new Point(x + 1, y));
							}
							if (y == floorPlan.Top - 1 || y == floorPlan.Bottom)
							{
								ReserveTile(new Point(x, y - 1));
								ReserveTile(new Point(x, y + 1));
							}
						}
					}
				}
			}
			chest.Meta["portcullises"] = portcullises.Select(p => new EntityReference(p)).ToList();
			base.ConnectedToNeighbors();
		}

		public override void Decorate()
		{
			// Floor tiles are unreserved only while the 3 to 5 smear clusters spawn, and are then
			// reserved again.
			foreach (var tile in floorPlan.Positions())
				UnreserveTile(tile);
			SpawnClusters(typeof(SmearCluster), Random.Next(3, 6));
			foreach (var tile in floorPlan.Positions())
				ReserveTile(tile);
		}

		public override void FinalizeRoom()
		{
			base.FinalizeRoom();
			foreach (var portcullis in portcullises)
				portcullis.Closed = false;
		}

		/// <summary>
		/// Adds nothing; the arena's openings are the portcullis tiles set up in
		/// ConnectedToNeighbors.
		/// </summary>
		public override void AddDoors()
		{

		}
	}
}
