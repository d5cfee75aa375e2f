/*
 * Builds a room around a staircase. Generate picks a random floor plan of at least 7 by 7 when
 * none is set. CreateContent places the stairs at the room center before the base content is
 * added. Decorate marks the floor plan's four corners. Rooms that are not going down skip hazard
 * setup.
 */
using System;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Collections;
using MidBoss.PC;
using MidBoss.Entities;

namespace MidBoss.Environments {
	public class StairsRoom : BaseRoom {
		/// <summary>
		/// When null, CreateContent chooses the facing with a coin flip.
		/// </summary>
		public bool? FacingSouth = null;
		bool down;

		Point stairPos;
		Stairs stairs;
		public StairsRoom(Level parent, LevelGenerator generator, int x, int y, bool down) : base(parent, generator, x, y) {
			this.down = down;
		}

		public override void Generate() {
			if (floorPlan == Rectangle.Empty) {
				// The upper bound of Random.Next is exclusive, so Width + 1 allows the full width:
				// a Width of 10 gives a value from 7 to 10.
				floorPlan = new Rectangle(0, 0, Random.Next(7, Width + 1), Random.Next(7, Height + 1));
			}
			base.Generate();
		}

		public override void SetHazard(int baseHazard, float maxDist) {
			if (!down) {
				return; //We don't want the maximum hazard as soon as we arrive on the floor
			}
			base.SetHazard(baseHazard, maxDist);
		}

		public override void CreateContent() {
			var center = Center;
			CreateStairs(this, center.X, center.Y, FacingSouth != null ? FacingSouth.Value : Random.NextDouble() < 0.5, down, out stairPos, out stairs);

			base.CreateContent();
		}

		/// <summary>
		/// Overwrites the 3x3 block around the center, so the room must accept indices from centerX
		/// - 1 to centerX + 1 and from centerY - 1 to centerY + 1.
		/// </summary>
		public static void CreateStairs(BaseRoom room, int centerX, int centerY, bool facingSouth, bool down, out Point stairPos, out Stairs stairs) {
			for (int x = -1; x < 2; x++) {
				for (int y = -1; y < 2; y++) {
					if (x == 0 && y == 0) {
						room[centerX + x, centerY + y] = new Tile(TileType.Floor);
					} else {
						room[centerX + x, centerY + y] = new Tile(TileType.LargeBush);
					}
				}
			}

			// One bush on the ring is replaced by the stairs: with a center of (5,5), south gives
			// (5,6) and otherwise (6,5).
			if (facingSouth) {
				stairPos = new Point(centerX, centerY + 1);
			} else {
				stairPos = new Point(centerX + 1, centerY);
			}
			room[stairPos.X, stairPos.Y] = new Tile(TileType.Stairs) {
				Graphics = TileGraphic.Void
			};

			stairs = (Stairs)Spawner.SpawnEntity("Stairs", room.Parent, room.TranslateX(stairPos.X), room.TranslateY(stairPos.Y));
			stairs.Down = down;
			stairs.Direction = facingSouth ? Direction.DownLeft : Direction.DownRight;
		}

		public override void Decorate() {
			// Each 1x1 rectangle pins one cluster to a corner; Right and Bottom are exclusive,
			// hence the - 1.
			SpawnClusters(typeof(CopperTallCandlestickCluster), 1, 1, new Rectangle(floorPlan.X, floorPlan.Y, 1, 1));
			SpawnClusters(typeof(CopperTallCandlestickCluster), 1, 1, new Rectangle(floorPlan.Right - 1, floorPlan.Y, 1, 1));
			SpawnClusters(typeof(CopperTallCandlestickCluster), 1, 1, new Rectangle(floorPlan.X, floorPlan.Bottom - 1, 1, 1));
			SpawnClusters(typeof(CopperTallCandlestickCluster), 1, 1, new Rectangle(floorPlan.Right - 1, floorPlan.Bottom - 1, 1, 1));
			base.Decorate();
		}

		public Point StairPos => stairPos;
		public Stairs Stairs => stairs;
	}
}
