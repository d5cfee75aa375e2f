/*
 * Builds and populates one room of a level whose tiles are split into a grid of rooms, each Width
 * by Height tiles, with room-local coordinates mapped to level tiles through TranslateX and
 * TranslateY. Generate carves a random floor rectangle ringed by walls, and ConnectTo digs an
 * L-shaped corridor between two rooms and walls in the void around it. SetHazard has to run before
 * Spawn, because QueryValidMobList only accepts mobs whose hazard is positive and no higher than
 * this room's value. All randomness comes from the generator's shared Random, so the order of
 * calls changes the generated layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.Entities;

namespace MidBoss.Environments {
    public class Room {
        protected Level parent;
        protected LevelGenerator generator;

        /// <summary>
        /// hazard stays 0 until SetHazard runs; with 0, no mob passes the filter and Spawn places
        /// nothing.
        /// </summary>
        private int x, y, hazard;
        protected Rectangle floorPlan;

        public Room(Level parent, LevelGenerator generator, int x, int y) {
            this.parent = parent;
            this.x = x;
            this.y = y;
            this.generator = generator;
        }

        public virtual void Decorate() {
        }

        /// <summary>
        /// With a preset floorPlan only the position is randomised. Otherwise the size is drawn
        /// between half and the full room size. The position keeps the rectangle inside the room:
        /// Width 10 and floor width 7 give X in 0..3.
        /// </summary>
        public virtual void Generate() {
            // If the floorplan isn't set in stone...
            if (floorPlan.IsEmpty)
                floorPlan = new Rectangle(0, 0,
                                          random.Next(Width/2, Width + 1),
                                          random.Next(Height/2, Height + 1));

            // Set the position to be whatever it needs to be
            floorPlan.Location = new Point(random.Next(Width - floorPlan.Width + 1),
                                           random.Next(Height - floorPlan.Height + 1));

            // Loops one tile beyond the rectangle on every side, so the outer ring becomes wall.
            // Local -1 still maps inside this room's band because of the +1 in TranslateX.
            for (int y = floorPlan.Y - 1; y < floorPlan.Bottom + 1; y++) {
                for (int x = floorPlan.X - 1; x < floorPlan.Right + 1; x++) {
                    if (x == floorPlan.X - 1 || x == floorPlan.Right || y == floorPlan.Y - 1 ||
                        y == floorPlan.Bottom) {
                        // Floor laid earlier, such as a corridor or an overlapping room, is kept
                        // so the new ring does not cut it off.
                        if (this[x, y].Type != TileType.Floor)
                            this[x, y] = new Tile(TileType.Wall);
                    } else
                        this[x, y] = new Tile(TileType.Floor);
                }
            }
        }

        /// <summary>
        /// random.Next excludes its upper bound, so X is taken from X+1 to Right-2. For X=2 and
        /// Width=6 that is 3..6, away from the floor's edges. The point is returned in level
        /// coordinates.
        /// </summary>
        public virtual Point GetConnectionPoint() {
            return new Point(TranslateX(floorPlan.Right + 1 > floorPlan.X - 1
                                            ? random.Next(floorPlan.X + 1, floorPlan.Right - 1)
                                            : floorPlan.X),
                             TranslateY(floorPlan.Bottom + 1 > floorPlan.Y - 1
                                            ? random.Next(floorPlan.Y + 1, floorPlan.Bottom - 1)
                                            : floorPlan.Y));
            
        }
        public void ConnectTo(Room room) {
            
            Point from = GetConnectionPoint(), to = room.GetConnectionPoint();
            // The connect code overwrites walls and voids gladly, just floors it cannot overwrite.
            List<TileType> overwrites = new List<TileType> {TileType.Wall, TileType.Void};
            List<Point> usedPoints = new List<Point>();
            // A coin flip decides which leg runs first. Horizontal first turns the corner at
            // (to.X, from.Y); vertical first turns it at (from.X, to.Y).
            if (random.NextDouble() < 0.5) {
                ConnectX(from.Y, from, to, overwrites, usedPoints);
                ConnectY(to.X, from, to, overwrites, usedPoints);
            } else {
                ConnectY(from.X, from, to, overwrites, usedPoints);
                ConnectX(to.Y, from, to, overwrites, usedPoints);
            }
            // Every recorded corridor tile gets its eight neighbours checked, and any Void among
            // them becomes Wall. Neighbours outside the level are skipped.
            foreach (Point p in usedPoints)
                for (int y = -1; y <= 1; y++)
                    for (int x = -1; x <= 1; x++) {
                        if (x == 0 && y == 0)
                            continue;
                        if (p.X + x < 0 || p.X + x >= parent.TileWidth || p.Y + y < 0 || p.Y + y >= parent.TileHeight)
                            continue;

                        if(parent[p.X + x, p.Y + y].Type == TileType.Void) {
                            parent[p.X + x, p.Y + y] = new Tile(TileType.Wall);
                        }
                    }
        }

        private void ConnectX(int y, Point from, Point to, List<TileType> overwrites, List<Point> points) {
            // Steps by 1 toward to.X and includes both ends. When from.X equals to.X, the loop
            // still runs once.
            for (int x = from.X; to.X > from.X ? x <= to.X : x >= to.X; x += to.X > from.X ? 1 : -1) {
                Connect(x, y, overwrites, points);
            }
        }
        private void ConnectY(int x, Point from, Point to, List<TileType> overwrites, List<Point> points) {
            for (int y = from.Y; to.Y > from.Y ? y <= to.Y : y >= to.Y; y += to.Y > from.Y ? 1 : -1)
                Connect(x, y, overwrites, points);
        }

        /// <summary>
        /// The outermost tile ring of the level is never touched. Only Wall and Void become Floor.
        /// A point is still recorded when it is already floor, so walls can be added around it.
        /// </summary>
        protected virtual void Connect(int x, int y, List<TileType> overwrites, List<Point> points) {
            if (x < 1 || x >= parent.TileWidth - 1 || y < 1 || y >= parent.TileHeight - 1)
                return;
            if (overwrites.Contains(parent[x, y].Type))
                parent[x, y] = new Tile(TileType.Floor);
            points.Add(new Point(x, y));
        }

        /// <summary>
        /// For example, room X=2 with Width 10 and local x 3 maps to level column 24.
        /// </summary>
        protected int TranslateX(int x) {
            return (X*Width) + x + 1;
        }

        protected int TranslateY(int y) {
            return (Y*Height) + y + 1;
        }

        /// <summary>
        /// dist is measured in room-grid units from generator.From. With dist equal to maxDist and
        /// BaseHazard 1, the value is 3.75 before rounding.
        /// </summary>
        public virtual void SetHazard(float maxDist) {
            float dist = (new Vector2(X, Y) - new Vector2(generator.From.X, generator.From.Y)).Length();
            hazard = (int) Calc.Round((dist/maxDist)*2.5 + parent.BaseHazard + 0.25);
        }

        public virtual void Spawn() {
            Spawn(hazard);
        }
        /// <summary>
        /// The budget is shifted by a rounded value drawn from [-1, 1). Mobs are picked at random
        /// until the budget reaches 0 or below, so the last one can overshoot. The budget is
        /// charged even when SpawnMobile returns null. Every listed mob has Hazard above 0, so the
        /// loop ends.
        /// </summary>
        protected void Spawn(int maxHazard) {
            maxHazard += (int) Calc.Round(generator.Random.NextDouble()*2 - 1);
            List<SpawnableEntity> mobs = QueryValidMobList();
            if (mobs.Count == 0)
                return;

            int spent = maxHazard;
            while (spent > 0) {
                int index = random.Next(mobs.Count);
                SpawnableEntity mob = mobs[index];
                SpawnMobile(mob);
                spent -= mob.Hazard;
            }
        }

        public virtual List<SpawnableEntity> QueryValidMobList() {
            IEnumerable<SpawnableEntity> query = from ent
                                                 in Spawner.SpawnableEntities.Values
                                                 where ent.Hazard > 0 && ent.Hazard <= hazard && !ent.Special
                                                 select ent;
            return query.ToList();
        }

        /// <summary>
        /// Makes at most 30 random attempts to land on a floor tile, and returns null if none
        /// succeeds.
        /// </summary>
        public IEntity SpawnMobile(SpawnableEntity mobile) {
            for (int i = 0; i < 30; i++) {
                Point spawnLoc = GetSpawnLocation();
                if (this[spawnLoc.X, spawnLoc.Y].Type == TileType.Floor) {
                    return Spawner.SpawnEntity(mobile, parent, TranslateX(spawnLoc.X), TranslateY(spawnLoc.Y), null, true);
                }
            }
            return null;
        }

        protected virtual Point GetSpawnLocation() {
            int x = random.Next(floorPlan.X, floorPlan.Right);
            int y = random.Next(floorPlan.Y, floorPlan.Bottom);
            return new Point(x, y);
        }

        /// <summary>
        /// Unlike GetConnectionPoint, this point is room-local and not translated.
        /// </summary>
        public virtual Point Center {
            get { return new Point(floorPlan.X + floorPlan.Width/2, floorPlan.Y + floorPlan.Height/2); }
        }

        public int Width {
            get { return generator.RoomWidth; }
        }

        public int Height {
            get { return generator.RoomHeight; }
        }

        public int X {
            get { return x; }
        }

        public int Y {
            get { return y; }
        }

        public int Hazard {
            get { return hazard; }
        }

        /// <summary>
        /// Room-local coordinates, read from and written to the parent level.
        /// </summary>
        public Tile this[int x, int y] {
            get { return parent[TranslateX(x), TranslateY(y)]; }
            set { parent[TranslateX(x), TranslateY(y)] = value; }
        }

        protected Random random {
            get { return generator.Random; }
        }
    }
}
