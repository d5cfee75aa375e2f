/*
 * Grows treasure piles outward from a wall-anchored starting tile. Each Decorate call picks one
 * already-filled tile and tries to extend the pile by one neighbouring tile. It spawns only on
 * free, non-stair, non-reserved tiles that DecoPlacer accepts. TreasureRoom lays marble
 * checkerboard flooring over its storage layout and places these clusters and gold candlesticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Environments.Patterns;

namespace MidBoss.Environments
{
	public class TreasureCluster : Cluster
	{
		public TreasureCluster(BaseRoom room, Point position)
			: base(room, position, ClusterAnchor.Wall, AnchorBehavior.PreferAnchor, 2)
		{
		}

		public virtual void Spawn(Point pos)
		{
		    // About 15 percent of pile tiles become yarn balls instead of treasure.
		    if (Random.NextDouble() < 0.15) Room.SpawnEntityAt("Pile of yarn balls", pos.X, pos.Y);
		    else Room.SpawnEntityAt("Treasure pile", pos.X, pos.Y);
		}

		public override void Start()
		{
			Spawn(Position);
			// Start must run before Decorate, because Decorate picks its source from this list.
			tiles = new List<Point> { Position };
		}

	    private List<Point> tiles;

		public override bool Decorate()
		{
			//Pick a random tile to extend the pile out of
			Point source = tiles[Random.Next(tiles.Count)];
			Point newTile;
			//select a random direction to extend the blob
			switch (Random.Next(4))
			{
				case 0://west
					newTile = new Point(source.X - 1, source.Y);
					break;
				case 1://east
					newTile = new Point(source.X + 1, source.Y);
					break;
				case 2://north
					newTile = new Point(source.X, source.Y - 1);
					break;
				default://south
					newTile = new Point(source.X, source.Y + 1);
					break;
			}
			// The list check stops the same tile from being spawned on twice when growth doubles
			// back.
			if (!tiles.Contains(newTile)) //if the tile is not already on the list
				if (Room[newTile.X, newTile.Y].Type != TileType.Stairs) //and it's not a staircase or something
					if (!Room.IsReserved(newTile))
						if (DecoPlacer.IsValidCase(newTile, Room.IsOpenTile))
						{ //and doesn't conflict with anything,
							tiles.Add(newTile);
							Spawn(newTile);
						}
			// The result is true with chance 0.25, whether or not a tile was added on this call.
			return Random.NextDouble() < 0.25;
		}
	}

    public class TreasureRoom : StorageRoom
    {
        public TreasureRoom(Level parent, LevelGenerator generator, int x, int y) : base(parent, generator, x, y)
        {
        }

        public override void CreateContent()
        {
            base.CreateContent();
            // This runs after base.CreateContent, so the checkerboard replaces whatever floor
            // graphics the storage layout set.
            Fill(floorPlan, TileType.Floor, new CheckeredPattern(TileGraphic.MarbleLight, TileGraphic.MarbleDark));
        }

        protected override void CreateStorageContent() => CreateStorageContent(0.5, 1, 0.5, 2, 1, 3, 1, 2, VarietyChance, 0, 2, VarietyChance, 0, 2);

        public override void Decorate()
        {
            Decorate(typeof(TreasureCluster), 4);
            SpawnClusters(typeof(GoldTallCandlestickCluster), 1, 100);
            SpawnClusters(typeof(GoldTallCandlestickCluster), Random, 3);
        }
    }
}
