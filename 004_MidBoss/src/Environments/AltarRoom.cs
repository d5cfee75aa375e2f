/*
 * Builds a shrine room around a single altar. Generate gives the floor odd sides so it has one
 * centre tile. CreateContent picks a god and a beneficent or malevolent flavour, tiles the floor
 * to match and spawns the altar at the centre. Decorate puts candlesticks in the corners, tints
 * the candlesticks found on the floor with the god's colour, registers the destructible entities
 * found there with the altar, and then calls the altar's PostLoad.
 */
using System;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Environments.Gods;
using MidBoss.Environments.Patterns;

namespace MidBoss.Environments
{
	public class AltarRoom : StandardRoom
	{
		Altar altar;
		public God God { get; set; }
		public bool Benificent { get; set; }

		public AltarRoom(Level parent, LevelGenerator generator, int x, int y)
			: base(parent, generator, x, y)
		{ }

		public override void Generate()
		{
			// Random.Next leaves out its upper bound, so each side is 5 to the room's full size.
			// An even side is then made odd: a width of 10 in a room of width 10 becomes 9, and a
			// width of 8 becomes 7 or 9.
			floorPlan = new Rectangle(0, 0, Random.Next(5, Width + 1), Random.Next(5, Height + 1));
			if (floorPlan.Width % 2 == 0)
			{
				if (floorPlan.Width == Width)
					floorPlan.Width--;
				else if (floorPlan.Width == 5)
					floorPlan.Width++;
				else
					floorPlan.Width += Random.NextDouble() < 0.5 ? 1 : -1;
			}
			if (floorPlan.Height % 2 == 0)
			{
				if (floorPlan.Height == Height)
					floorPlan.Height--;
				else if (floorPlan.Height == 5)
					floorPlan.Height++;
				else
					floorPlan.Height += Random.NextDouble() < 0.5 ? 1 : -1;
			}
			base.Generate();
		}

		public override void CreateContent()
		{
			God = God.Random(Random);
			Benificent = Random.NextDouble() < 0.5;

			// base tile
			if (Benificent)
				Fill(floorPlan, TileType.Floor, new CheckeredPattern(TileGraphic.MarbleLight, TileGraphic.MarbleDark));
			else
				Fill(floorPlan, TileType.Floor, TileGraphic.StonePaver);

			// position is floorPlan after Translate; the border pattern and the altar's area of
			// influence use it, while the Fill rectangles keep using floorPlan.
			var position = Translate(floorPlan);
			// borders
			Fill(floorPlan, TileType.Floor, new EdgePattern(position, TileGraphic.StonePaver));

			// walkways
			if (position.Width >= 7 && position.Width % 2 != 0)
				Fill(new Rectangle(floorPlan.X + position.Width / 2, floorPlan.Y, 1, position.Height), TileType.Floor, TileGraphic.Stone);
			// As with the column above, a one-tile stone row crosses the centre only when the
			// height is odd and at least 7; a height of 9 puts it at Y + 4.
			if (position.Height >= 7 && position.Height % 2 != 0)
				Fill(new Rectangle(floorPlan.X, floorPlan.Y + position.Height / 2, position.Width, 1), TileType.Floor, TileGraphic.Stone);

			// create altar
			var origin = new Point(floorPlan.X + floorPlan.Width / 2, floorPlan.Y + floorPlan.Height / 2);
			altar = (Altar)SpawnEntityAt("Altar", origin.X, origin.Y);
			altar.Direction = Random.NextDouble() < 0.5 ? Direction.DownLeft : Direction.DownRight;
			altar.AreaOfInfluence = position;
			altar.God = God;
			altar.Benificent = Benificent;
			// A strip in one of the three graphics that start at Striped is laid next to the
			// altar. It is 3 tiles wide, below the centre for DownLeft and to its right for
			// DownRight, and it is two tiles deep when that side of the floor is at least 7.
			if (altar.Direction == Direction.DownLeft)
			{
				Fill(new Rectangle(origin.X - 1, origin.Y + 1, 3, floorPlan.Height >= 7 ? 2 : 1), TileType.Floor, (TileGraphic)((int)TileGraphic.Striped + Random.Next(3)));
			}
			else
			{
				Fill(new Rectangle(origin.X + 1, origin.Y - 1, floorPlan.Width >= 7 ? 2 : 1, 3), TileType.Floor, (TileGraphic)((int)TileGraphic.Striped + Random.Next(3)));
			}

			// The altar and tiling are placed before the base call, so StandardRoom's chests and
			// racks are spawned after them.
			base.CreateContent();
		}

		public override void Decorate()
		{
			SpawnClusters(typeof(GoldTallCandlestickCluster), 1, 1, new Rectangle(floorPlan.X, floorPlan.Y, 1, 1));
			SpawnClusters(typeof(GoldTallCandlestickCluster), 1, 1, new Rectangle(floorPlan.Right - 1, floorPlan.Y, 1, 1));
			SpawnClusters(typeof(GoldTallCandlestickCluster), 1, 1, new Rectangle(floorPlan.X, floorPlan.Bottom - 1, 1, 1));
			SpawnClusters(typeof(GoldTallCandlestickCluster), 1, 1, new Rectangle(floorPlan.Right - 1, floorPlan.Bottom - 1, 1, 1));

			// The scan runs after the corner candlesticks exist, so they are found and recoloured;
			// every entity that is an IDestructibleObject, candlesticks included, becomes a shrine
			// item.
			foreach (var entity in Parent.GetEntitiesAround(TranslateX(floorPlan.X), TranslateY(floorPlan.Y), floorPlan.Width, floorPlan.Height))
			{
				if (entity is TallCandlestick)
				{
					((TallCandlestick)entity).LightColor = God.Color;
				}
				if (entity is IDestructibleObject)
				{
					altar.ShrineItems.Add(new EntityReference((IDestructibleObject)entity));
				}
			}
			
			// PostLoad is called only after ShrineItems has been filled.
			altar.PostLoad();
		}
	}
}
