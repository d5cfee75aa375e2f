using System.Collections.Generic;
using System.Linq;
using MidBoss.Entities;
using MidBoss.Items;

namespace MidBoss.Environments
{
    /// <summary>
    /// One square of a level: its type, its look, whether the player has seen it,
    /// and (as handed out by the level) the entities standing on it.
    /// A value: change a copy and write it back with level[x, y] = tile.
    /// </summary>
    public struct Tile
    {
        private TileType type;
        private TileGraphic graphics;
        private bool explored;
        private int neighbors;
        private bool? obscures;
        internal List<IEntity> entities;

        public Tile(TileType type)
        {
            this.type = type;
            graphics = TileGraphic.Default;
            explored = false;
            neighbors = -1;
            obscures = null;
            entities = null;
        }

        /// <summary>
        /// A tile from the level's short tile ids; a door is closed unless told otherwise.
        /// </summary>
        public Tile(Level.TileID id, bool closed = true)
            : this(TypeOf(id, closed))
        {
        }

        private static TileType TypeOf(Level.TileID id, bool closed)
        {
            switch (id)
            {
                case Level.TileID.Floor:
                    return TileType.Floor;
                case Level.TileID.Wall:
                case Level.TileID.Wood:
                    return TileType.Wall;
                case Level.TileID.Door:
                    return closed ? TileType.ClosedDoor : TileType.OpenDoor;
                case Level.TileID.Stairs:
                    return TileType.Stairs;
                default:
                    return TileType.Void;
            }
        }

        public TileType Type
        {
            get { return type; }
            set { type = value; neighbors = -1; obscures = null; }
        }

        public TileGraphic Graphics
        {
            get { return graphics; }
            set { graphics = value; neighbors = -1; obscures = null; }
        }

        public bool Explored
        {
            get { return explored; }
            set { explored = value; }
        }

        /// <summary>
        /// The tileset index worked out from the surrounding tiles; below 0 when it has to be worked out again.
        /// </summary>
        public int Neighbors
        {
            get { return neighbors; }
            set { neighbors = value; }
        }

        /// <summary>
        /// Whether this wall hides what is behind it, as worked out by the renderer; null when not worked out yet.
        /// </summary>
        public bool? Obscures
        {
            get { return obscures; }
            set { obscures = value; }
        }

        /// <summary>
        /// Whether a neighbouring tile joins up with this one in a tileset.
        /// </summary>
        public bool GraphicsEquals(Tile other)
        {
            return graphics == other.graphics && IsWalkable == other.IsWalkable;
        }

        public bool IsWalkable
        {
            get
            {
                switch (type)
                {
                    case TileType.Floor:
                    case TileType.Stairs:
                    case TileType.ClosedDoor:
                    case TileType.OpenDoor:
                    case TileType.OpenPortcullis:
                    case TileType.KingStomp:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsWall
        {
            get { return type == TileType.Wall || type == TileType.Concrete || type == TileType.Metal; }
        }

        public bool BlocksSight
        {
            get { return IsWall || type == TileType.Impassable || type == TileType.Void || type == TileType.ClosedDoor; }
        }

        public bool BlocksAbilities
        {
            get { return BlocksSight || type == TileType.ClosedPortcullis; }
        }

        /// <summary>
        /// A seen tile that a wall next to it shows its face to.
        /// </summary>
        public bool IsExploredWallBorder
        {
            get { return explored && !IsWall && type != TileType.Void; }
        }

        public List<IEntity> Entities
        {
            get { return entities; }
        }

        public List<ITileEntity> TileEntities
        {
            get { return entities == null ? new List<ITileEntity>() : entities.OfType<ITileEntity>().ToList(); }
        }

        public bool ContainsMobiles(bool livingOnly = false)
        {
            return entities != null && entities.OfType<IMobile>().Any(m => !livingOnly || !m.IsDead);
        }

        public IEnumerable<IItem> Items
        {
            get { return entities == null ? Enumerable.Empty<IItem>() : entities.OfType<IItem>().ToList(); }
        }

        public bool HasCutsceneTriggers
        {
            get { return entities != null && entities.Any(e => e is CutsceneTrigger); }
        }
    }
}
