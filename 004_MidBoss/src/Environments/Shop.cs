/*
 * Places a merchant in the room, turns it to face sensibly, then spawns a few low-hazard mobs.
 * Spawn gathers open tiles, prefers those that anchor to a wall, and faces the merchant by its
 * sprite. QueryValidMobList keeps base mobs with hazard at most 3 and non-neutral aggression,
 * building one instance of each type to check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
namespace MidBoss.Environments
{
	public class Shop : StorageRoom
	{
		public Shop(Level parent, LevelGenerator generator, int x, int y) : base(parent, generator, x, y)
		{
		}

		public override void Spawn()
		{
			List<Point> top = new List<Point>();
			List<Point> list = new List<Point>();
			for (int i = floorPlan.Top; i <= floorPlan.Bottom; i++)
			{
				for (int j = floorPlan.Left; j <= floorPlan.Right; j++)
				{
					Point point = new Point(j, i);
					if (DecoPlacer.IsValidCase(point, new Func<Point, bool>(IsOpenTile)))
					{
						// Wall-anchored points with walkable tiles to the left and below go in
						// top; other valid points are kept as the fallback list.
						if (DecoPlacer.CanAnchor(this, ClusterAnchor.Wall, point) && this[point.X - 1, point.Y].IsWalkable && this[point.X, point.Y + 1].IsWalkable)
						{
							top.Add(point);
						}
						else
						{
							list.Add(point);
						}
					}
				}
			}
			List<Point> list2 = ((top.Count <= 0) ? list : top);
			Entities.Merchant merchant;
			if (list2.Count == 0)
			{
				merchant = null;
				// No candidate tile at all: try SpawnEntity up to 200 times; merchant stays null
				// if every attempt fails.
				for (int k = 0; k < 200; k++)
				{
					merchant = SpawnEntity(Entities.Spawner.SpawnableEntities[typeof(Entities.Merchant)]) as Entities.Merchant;
					if (merchant != null)
					{
						break;
					}
				}
			}
			else
			{
				Point point2 = list2[Random.Next(list2.Count)];
				merchant = SpawnEntityAt(Entities.Spawner.SpawnableEntities[typeof(Entities.Merchant)].Name, point2.X, point2.Y) as Entities.Merchant;
			}
			if (merchant != null)
			{
				Point localTile = WorldToLocal(merchant.X, merchant.Y);
				merchant.Direction = DecoPlacer.OrientAlongWall(this, localTile, false);
				// A mirrored sprite faces left when the tile to its right is blocked; otherwise it
				// faces right when the tile below is blocked.
				if (merchant.Sprite != null)
				{
					if (merchant.Sprite.Mirrored)
					{
						if (!this[localTile.X + 1, localTile.Y].IsWalkable)
						{
							merchant.Direction = Direction.Left;
						}
					}
					else if (!this[localTile.X, localTile.Y + 1].IsWalkable)
					{
						merchant.Direction = Direction.Right;
					}
				}
				merchant.GenerateInventory();
				merchant.Noatun();
			}
			// Hazard is capped at 3, so a Hazard of 5 spawns with 3.
			Spawn(Math.Min(3, Hazard), false);
		}



		public override List<Entities.SpawnableEntity> QueryValidMobList()
		{
			List<Entities.SpawnableEntity> list = new List<Entities.SpawnableEntity>();
			foreach (Entities.SpawnableEntity spawnableEntity in from e in base.QueryValidMobList()
																 where e.Hazard <= 3
																 select e)
			{
				// Types that throw when built with no arguments are skipped.
				try
				{
					Entities.IMobile mobile = Activator.CreateInstance(spawnableEntity.Type) as Entities.IMobile;
					if (mobile != null && mobile.BaseAggression != Entities.AggressionType.Neutral)
					{
						list.Add(spawnableEntity);
					}
				}
				catch
				{
				}
			}
			return list;
		}
	}
}
