/*
 * Grows a random clump of crates outward from Position. Start spawns the first crate and creates
 * the tiles list, which Decorate reads, so Start must run first. Each Decorate call picks a random
 * crate already placed, steps to one of its four neighbours and spawns a crate there if the tile
 * qualifies.
 */
using System;
using System.Collections.Generic;

namespace MidBoss.Environments
{
    public class CrateCluster : Cluster
    {
        /// <summary>
        /// Static and writable, so a change affects every crate cluster; 0.015 gives each spawned
        /// crate a 1.5% chance to be a "Cratefish crate".
        /// </summary>
        public static double CratefishCrateChance = 0.015;

        /// <summary>
        /// Every tile that holds a crate from this cluster; it seeds neighbour picks and stops
        /// duplicate crates on one tile.
        /// </summary>
        List<Microsoft.Xna.Framework.Point> tiles;

        public CrateCluster(BaseRoom room, Microsoft.Xna.Framework.Point position)
            : base(room, position, ClusterAnchor.Wall, AnchorBehavior.PreferAnchor) { }

        public virtual void Spawn(Microsoft.Xna.Framework.Point pos)
        {
            Room.SpawnEntityAt(Random.NextDouble() < CratefishCrateChance ? "Cratefish crate" : "Crate", pos.X, pos.Y);
        }

        public override void Start()
        {
            this.Spawn(this.Position);
            tiles = new List<Microsoft.Xna.Framework.Point>{this.Position};
        }

        public override bool Decorate()
        {
            Microsoft.Xna.Framework.Point pos = tiles[Random.Next(tiles.Count)];
            Microsoft.Xna.Framework.Point newPos;
            // Cases 0–3 pick left, right, up or down with equal chance.
            switch (Random.Next(4))
            {
                case 0:
                    newPos = new Microsoft.Xna.Framework.Point(pos.X - 1, pos.Y);
                    break;
                case 1:
                    newPos = new Microsoft.Xna.Framework.Point(pos.X + 1, pos.Y);
                    break;
                case 2:
                    newPos = new Microsoft.Xna.Framework.Point(pos.X, pos.Y - 1);
                    break;
                default:
                    newPos = new Microsoft.Xna.Framework.Point(pos.X, pos.Y + 1);
                    break;
            }
            // The candidate is skipped if it already has a crate, is stairs, is reserved or fails
            // DecoPlacer.IsValidCase; a skipped attempt still counts as a call.
            if (!tiles.Contains(newPos))
            {
                if (Room[newPos.X, newPos.Y].Type != TileType.Stairs)
                {
                    if(!Room.IsReserved(newPos))
                    {
                        if (DecoPlacer.IsValidCase(newPos, Room.IsOpenTile))
                        {
                            tiles.Add(newPos);
                            Spawn(newPos);
                        }
                    }
                }
            }
            // Returns true on one call in four, independent of whether a crate was placed.
            return Random.NextDouble() < 0.25;
        }
    }
}
