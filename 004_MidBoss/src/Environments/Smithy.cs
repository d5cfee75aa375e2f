/*
 * Builds a smithy room. CreateContent lays stone floor, then scans for every free 4-by-3 or 3-by-4
 * block of open floor and picks one at random for the forge. It paints that block as forge edge,
 * spawns two linked forges in it and reserves its tiles. Next it tries to place an anvil next to
 * the forge, runs the base room content, and adds weapon racks and armor stands. Decorate then
 * adds candlesticks, plus crates in proportion to the floor area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.Entities;

namespace MidBoss.Environments
{
    public class Smithy : StandardRoom
    {
        public Smithy(Level parent, LevelGenerator generator, int x, int y) : base(parent, generator, x, y, false, false)
        {
        }

        public override void CreateContent()
        {
            // The stone floor must go down first, because the footprint scan below only accepts
            // tiles of type Floor.
            Fill(floorPlan, TileType.Floor, TileGraphic.StoneFloor);
            List<Tuple<Point, Axis>> available = new List<Tuple<Point, Axis>>();
            // Each floor tile is tried as the top-left corner of both forge orientations, so one
            // position can yield two candidates.
            for (int y = floorPlan.Y; y < floorPlan.Bottom; y++)
                for (int x = floorPlan.X; x < floorPlan.Right; x++)
                {
                    // valid is raised when any tile of the 4-wide, 3-tall block is off the plan,
                    // not Floor, or not open; only origins left unflagged become candidates.
                    bool valid = false;
                    for (int y2 = 0; y2 < 3; y2++)
                        for (int x2 = 0; x2 < 4; x2++)
                            if (!floorPlan.Contains(x + x2, y + y2) || this[x + x2, y + y2].Type != TileType.Floor || !IsOpenTile(new Point(x + x2, y + y2)))
                            {
                                valid = true;
                                break;
                            }
                    if (!valid) available.Add(new Tuple<Point, Axis>(new Point(x, y), Axis.EastWest));
                    // Reset so the 3-wide, 4-tall north-south test is not tainted by the east-west
                    // result.
                    valid = false;
                    for (int y2 = 0; y2 < 4; y2++)
                        for (int x2 = 0; x2 < 3; x2++)
                            if (!floorPlan.Contains(x + x2, y + y2) || this[x + x2, y + y2].Type != TileType.Floor || !IsOpenTile(new Point(x + x2, y + y2)))
                            {
                                valid = true;
                                break;
                            }
                    if (!valid) available.Add(new Tuple<Point, Axis>(new Point(x, y), Axis.NorthSouth));
                }
            Rectangle? forges = null;
            if (available.Count > 0)
            {
                Tuple<Point, Axis> selected = available[Random.Next(available.Count)];
                Axis dir = selected.Item2;
                // Example: origin (5,2) east-west gives a 4x3 rectangle covering x 5..8, y 2..4;
                // the forges spawn at (6,3) and (7,3), with edge tiles all around them.
                forges = new Rectangle(selected.Item1.X, selected.Item1.Y, dir == Axis.EastWest ? 4 : 3, dir == Axis.EastWest ? 3 : 4);
                Fill(forges.Value, TileType.Floor, TileGraphic.ForgeEdge);
                Forge forge1 = (Forge)SpawnEntityAt("Forge", forges.Value.X + 1, forges.Value.Y + 1);
                forge1.Top = true;
                forge1.Direction = dir == Axis.EastWest ? Direction.Right : Direction.Down;
                Forge forge2 = (Forge)SpawnEntityAt("Forge", forges.Value.X + (dir == Axis.EastWest ? 2 : 1), forges.Value.Y + (dir == Axis.EastWest ? 1 : 2));
                forge2.Direction = dir == Axis.EastWest ? Direction.Right : Direction.Down;
                DestructibleObject.LinkObjects(forge1, forge2);
                // Every footprint tile, edge tiles included, is reserved so the forge area counts
                // as taken for later placement.
                foreach (Point position in forges.Value.Positions())
                    ReserveTile(position);
            }
            {
                // forges stays null when no footprint fitted, and the anvil is then placed
                // anywhere in the room.
                if (forges != null)
                {
                    // Grows the forge rectangle by one tile on each side, and the intersection
                    // keeps it within the floor plan, so the anvil lands next to the forge.
                    Rectangle buf = new Rectangle(forges.Value.X - 1, forges.Value.Y - 1, forges.Value.Width + 2, forges.Value.Height + 2);
                    List<Cluster> anvils = SpawnClusters(typeof(AnvilCluster), 1, 1000, Rectangle.Intersect(floorPlan, buf));
                    // If the area next to the forge yields nothing, the anvil is placed anywhere
                    // in the room as a fallback.
                    if (anvils == null || anvils.Count == 0) SpawnClusters(typeof(global::MidBoss.Environments.AnvilCluster), 1, 2000);
                }
                else SpawnClusters(typeof(global::MidBoss.Environments.AnvilCluster), 1, 2000);
                base.CreateContent();
                {
                    int weapons = Random.Next(1, 3);
                    SpawnClusters(typeof(global::MidBoss.Environments.WeaponRackCluster), weapons, 100);
                    {
                        int armor = Random.Next(1, 3);
                        SpawnClusters(typeof(global::MidBoss.Environments.ArmorStandCluster), armor, 100);
                        // A third rack or stand is added whenever the two counts sum below 3, for
                        // example one of each, and otherwise on a coin flip; its type is also a
                        // coin flip.
                        if (armor + weapons < 3 || Random.NextDouble() < 0.5) SpawnClusters(Random.NextDouble() < 0.5 ? typeof(global::MidBoss.Environments.WeaponRackCluster) : typeof(global::MidBoss.Environments.ArmorStandCluster), 1, 100);
                    }
                }
            }
        }

        public override void Decorate()
        {
            SpawnClusters(typeof(global::MidBoss.Environments.SilverTallCandlestickCluster), 1, 100);
            SpawnClusters(typeof(global::MidBoss.Environments.SilverTallCandlestickCluster), Random, 2);
            SpawnClusters(typeof(global::MidBoss.Environments.CrateCluster), 1, 100);
            // The crate count is the area divided by 40, rounded up through Calc.Ceiling: a 10x8
            // plan gives 2. Math.Max keeps a zero-area plan at a count of 1.
            SpawnClusters(typeof(global::MidBoss.Environments.CrateCluster), Random, Calc.Ceiling(Math.Max(floorPlan.Width * floorPlan.Height, 1) / 40d));
        }
    }
}
