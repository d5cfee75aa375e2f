/*
 * Builds one straight row of bookshelves against a wall. Start picks the facing from the wall,
 * spawns the first shelf at Position and sets both row bounds to that tile, so it must run before
 * Decorate. Each Decorate call then tries to extend the row by one tile at its lower or upper end,
 * marking an end blocked when placement there fails. Each spawned Bookshelf is collected in
 * Shelves for the room to use afterwards.
 */
using System;
using System.Collections.Generic;
using Galsavel;

namespace MidBoss.Environments
{
    public class BookshelfCluster : Cluster
    {
        private const int maxShelves = 4;

        /// <summary>
        /// Set once in Start and reused for every shelf, so the whole row shares one orientation.
        /// </summary>
        Direction facing;
        /// <summary>
        /// Lowest and highest row coordinate covered so far; the row runs along Y for
        /// UpLeft/DownRight facings and along X otherwise.
        /// </summary>
        int minCoord, maxCoord;
        /// <summary>
        /// Set when growth past the matching end has failed once; that end is never tried again.
        /// </summary>
        bool blockedPositive, blockedNegative;
        private List<Entities.Bookshelf> shelves;

        /// <summary>
        /// Anchors to a wall with a 66% chance, otherwise to ClusterAnchor.Both.
        /// </summary>
        public BookshelfCluster(BaseRoom room, Microsoft.Xna.Framework.Point position)
            : base(room, position, room.Random.NextDouble() < 0.66 ? ClusterAnchor.Wall : ClusterAnchor.Both, AnchorBehavior.PreferAnchor, 2)
        {
            this.shelves = new List<Entities.Bookshelf>();
        }

        public virtual void Spawn(Microsoft.Xna.Framework.Point pos)
        {
            Entities.IEntity shelf = this.Room.SpawnEntityAt("Bookshelf", pos.X, pos.Y);
            shelf.Direction = this.facing;
            // Reserves the two neighbours across the row axis, in front of and behind the shelf,
            // while the neighbours along the row stay unreserved so later shelves can still be
            // placed there.
            switch (shelf.Direction)
            {
                case Direction.UpRight:
                case Direction.DownLeft:
                    this.Room.ReserveTile(new Microsoft.Xna.Framework.Point(pos.X, pos.Y + 1));
                    this.Room.ReserveTile(new Microsoft.Xna.Framework.Point(pos.X, pos.Y - 1));
                    break;
                case Direction.UpLeft:
                case Direction.DownRight:
                    this.Room.ReserveTile(new Microsoft.Xna.Framework.Point(pos.X + 1, pos.Y));
                    this.Room.ReserveTile(new Microsoft.Xna.Framework.Point(pos.X - 1, pos.Y));
                    break;
            }
            // Only entities that really are Bookshelf instances go into Shelves; any other entity
            // is still placed but not listed.
            if (shelf is Entities.Bookshelf)
                shelves.Add((Entities.Bookshelf)shelf);
        }

        public override void Start()
        {
            facing = DecoPlacer.OrientAlongWall(this.Room, this.Position);
            this.Spawn(this.Position);
            switch (facing)
            {
                case Direction.UpLeft:
                case Direction.DownRight:
                    minCoord = this.Position.Y;
                    maxCoord = this.Position.Y;
                    break;
                default:
                    minCoord = this.Position.X;
                    maxCoord = this.Position.X;
                    break;
            }
        }

        public override bool Decorate()
        {
            int i;
            // With both ends open the side is a coin flip; with one open, that side is used; with
            // both blocked nothing is placed.
            if (!blockedNegative && !blockedPositive)
                i = Random.NextDouble() < 0.5 ? minCoord - 1 : maxCoord + 1;
            else if (!blockedNegative)
                i = minCoord - 1;
            else if (!blockedPositive)
                i = maxCoord + 1;
            else
                return true;
            Microsoft.Xna.Framework.Point newPos;
            switch (this.facing)
            {
                case Direction.UpLeft:
                case Direction.DownRight:
                    newPos = new Microsoft.Xna.Framework.Point(this.Position.X, i);
                    break;
                default:
                    newPos = new Microsoft.Xna.Framework.Point(i, this.Position.Y);
                    break;
            }
            // A candidate must be inside the room, not stairs, not reserved and accepted by
            // DecoPlacer.IsValidCase before a shelf is spawned.
            if (newPos.X >= 0 && newPos.X < this.Room.Width && newPos.Y >= 0 && newPos.Y < this.Room.Height)
            {
                if (this.Room[newPos.X, newPos.Y].Type != TileType.Stairs)
                {
                    if (!this.Room.IsReserved(newPos))
                    {
                        if (DecoPlacer.IsValidCase(newPos, this.Room.IsOpenTile))
                        {
                            Spawn(newPos);
                            minCoord = Math.Min(i, minCoord);
                            maxCoord = Math.Max(i, maxCoord);
                        }
                    }
                }
            }
            // After a successful spawn the bounds already include i, so these only fire on
            // failure. Example: row at X=5, i=4 rejected, min stays 5, so 4 < 5 blocks the
            // negative end.
            if (i < minCoord)
                blockedNegative = true;
            if (i > maxCoord)
                blockedPositive = true;
            // Returns true with 66% chance, and always once the row spans four tiles (max minus
            // min of 3).
            return Random.NextDouble() < 0.66 || maxCoord - minCoord >= 3;
        }

        public List<Entities.Bookshelf> Shelves
        {
            get { return shelves; }
        }
    }
}
