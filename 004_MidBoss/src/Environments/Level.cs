using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework.AI.AStar;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Items;

namespace MidBoss.Environments
{
    /// <summary>
    /// One floor of the dungeon: its tiles, the entities on them, its rooms' generator, its turns,
    /// what the player sees of it, and the events that take the player to another floor or to a shrine.
    /// </summary>
    public class Level : ISavable
    {
        /// <summary>Short tile ids used when laying doors and frames.</summary>
        public enum TileID
        {
            Void,
            Floor,
            Wall,
            Wood,
            Door,
            Stairs,
        }

        /// <summary>Width and height in tiles of the pieces the level is drawn in.</summary>
        public const int ChunkSize = 16;

        /// <summary>How far from a creature (in tiles) the level counts things as around it.</summary>
        public const int AroundRange = 13;

        private int floor;
        private int width, height, roomWidth, roomHeight;
        private int seed;
        private Tile[,] tiles;
        private List<IEntity>[,] entityGrid;
        private Chunk[,] chunks;
        private readonly Dictionary<long, IEntity> entities = new Dictionary<long, IEntity>();
        private readonly Dictionary<IEntity, Point> placed = new Dictionary<IEntity, Point>();
        private readonly HashSet<IEntity> unloadQueue = new HashSet<IEntity>();
        private readonly Dictionary<string, dynamic> meta = new Dictionary<string, dynamic>();
        private readonly TurnHandler turnHandler;
        private readonly PathFinder pathFinder;
        private Xorshift entitySeedGenerator;
        private long stairsUpID = -1, stairsDownID = -1;

        public event ZoneHandler OnZone;
        public event Action<Altar> OnShrine;
        public event MobileDeathHandler OnMobileDeath;
        public event Action OnRespawn;

        /// <summary>
        /// A level that is about to be filled from a save.
        /// </summary>
        public Level(int floor)
            : this(floor, 0, 0, 0, 0, null)
        {
        }

        /// <param name="floor">The floor number.</param>
        /// <param name="width">The number of room cells across.</param>
        /// <param name="height">The number of room cells down.</param>
        /// <param name="roomWidth">The width of a room cell in tiles.</param>
        /// <param name="roomHeight">The height of a room cell in tiles.</param>
        /// <param name="seed">The seed the floor is generated from.</param>
        public Level(int floor, int width, int height, int roomWidth, int roomHeight, int? seed = null)
        {
            this.floor = floor;
            this.width = width;
            this.height = height;
            this.roomWidth = roomWidth;
            this.roomHeight = roomHeight;
            this.seed = seed ?? SeedGenerator.GetSeed(Engine.Seed, floor + 1);
            entitySeedGenerator = new Xorshift(SeedGenerator.GetSeed(this.seed, 0));
            turnHandler = new TurnHandler(this);
            pathFinder = new PathFinder(this);
            Color = Color.White;
            CreateTiles(0, 0);
        }

        #region Tiles

        /// <summary>
        /// Makes a blank (void) grid of tiles of the given size.
        /// </summary>
        public void CreateTiles(int tileWidth, int tileHeight)
        {
            tiles = new Tile[tileWidth, tileHeight];
            entityGrid = new List<IEntity>[tileWidth, tileHeight];
            for (int y = 0; y < tileHeight; y++)
            {
                for (int x = 0; x < tileWidth; x++)
                {
                    tiles[x, y] = new Tile(TileType.Void);
                    entityGrid[x, y] = new List<IEntity>();
                }
            }
            CreateChunks();
        }

        /// <summary>
        /// The tile at x, y, with the entities on it; a void tile outside the level.
        /// Setting a tile outside the level does nothing.
        /// </summary>
        public Tile this[int x, int y]
        {
            get
            {
                if (OutOfBounds(x, y))
                    return new Tile(TileType.Void);
                Tile t = tiles[x, y];
                t.entities = entityGrid[x, y];
                return t;
            }
            set
            {
                if (OutOfBounds(x, y))
                    return;
                value.entities = null;
                Tile old = tiles[x, y];
                tiles[x, y] = value;
                if (old.Type != value.Type || old.Graphics != value.Graphics)
                {
                    // The look of the tiles around depends on this one.
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        for (int dx = -1; dx <= 1; dx++)
                        {
                            if (OutOfBounds(x + dx, y + dy))
                                continue;
                            if (dx != 0 || dy != 0)
                            {
                                tiles[x + dx, y + dy].Neighbors = -1;
                                tiles[x + dx, y + dy].Obscures = null;
                            }
                            Point c = GetChunkPos(x + dx, y + dy);
                            chunks[c.X, c.Y].IsReady = false;
                        }
                    }
                }
                else if (old.Explored != value.Explored)
                {
                    Point c = GetChunkPos(x, y);
                    chunks[c.X, c.Y].IsReady = false;
                }
            }
        }

        public bool OutOfBounds(int x, int y)
        {
            return x < 0 || y < 0 || x >= TileWidth || y >= TileHeight;
        }

        /// <summary>
        /// Whether a step onto x, y can be made from the neighbouring tile 'from':
        /// a diagonal step can't cut past the corner of a tile that can't be walked on.
        /// </summary>
        public bool Reachable(int x, int y, Point from)
        {
            int dx = x - from.X, dy = y - from.Y;
            if (dx == 0 || dy == 0 || Math.Abs(dx) > 1 || Math.Abs(dy) > 1)
                return true;
            return this[from.X + dx, from.Y].IsWalkable && this[from.X, from.Y + dy].IsWalkable;
        }

        public bool LineOfSight(Point from, Point to, bool strict = false, bool ability = false)
        {
            GridRay ray;
            return LineOfSight(from, to, strict, ability, out ray);
        }

        /// <summary>
        /// Whether nothing that blocks sight (or, for abilities, casting) lies between two tiles.
        /// </summary>
        /// <param name="strict">True when the end tile itself must not block either.</param>
        /// <param name="ability">True to also stop at tiles that block abilities.</param>
        /// <param name="ray">The tiles from 'from' to 'to'.</param>
        public bool LineOfSight(Point from, Point to, bool strict, bool ability, out GridRay ray)
        {
            ray = new GridRay(from, to);
            foreach (Point p in ray.Cast())
            {
                if (p == from || (p == to && !strict))
                    continue;
                Tile t = this[p.X, p.Y];
                if (t.BlocksSight || (ability && t.BlocksAbilities))
                    return false;
            }
            return true;
        }

        public bool IsVisible(Point position)
        {
            return LitTiles != null && LitTiles.Contains(position);
        }

        public Stack<IPathNode> GetPath(Point from, Point to, bool ignoreCutsceneTriggers = false, bool isPlayer = false,
            bool ignorePathfindRange = false)
        {
            return pathFinder.GetPath(from, to, ignoreCutsceneTriggers, 0, isPlayer, ignorePathfindRange);
        }

        #endregion

        #region Chunks

        private void CreateChunks()
        {
            DisposeChunks();
            int cw = (TileWidth + ChunkSize - 1) / ChunkSize;
            int ch = (TileHeight + ChunkSize - 1) / ChunkSize;
            chunks = new Chunk[Math.Max(1, cw), Math.Max(1, ch)];
            for (int y = 0; y < chunks.GetLength(1); y++)
                for (int x = 0; x < chunks.GetLength(0); x++)
                    chunks[x, y] = new Chunk();
        }

        public Point GetChunkPos(int x, int y)
        {
            return new Point(Math.Max(0, Math.Min(chunks.GetLength(0) - 1, x / ChunkSize)),
                Math.Max(0, Math.Min(chunks.GetLength(1) - 1, y / ChunkSize)));
        }

        public Rectangle GetChunkArea(int chunkX, int chunkY)
        {
            int x = chunkX * ChunkSize, y = chunkY * ChunkSize;
            return new Rectangle(x, y, Math.Max(0, Math.Min(ChunkSize, TileWidth - x)), Math.Max(0, Math.Min(ChunkSize, TileHeight - y)));
        }

        /// <summary>
        /// Frees the drawing buffers; the next draw builds them again.
        /// </summary>
        public void DisposeChunks()
        {
            if (chunks == null)
                return;
            foreach (Chunk chunk in chunks)
            {
                chunk.DisposeBuffers();
                chunk.IsReady = false;
            }
        }

        public Chunk[,] Chunks { get { return chunks; } }

        #endregion

        #region Generation and activity

        /// <summary>
        /// Lays out the floor with its generator (a standard one when none was given).
        /// </summary>
        public virtual void Generate()
        {
            if (Generator == null)
                Generator = new LevelGenerator(this, width, height, roomWidth, roomHeight, seed);
            Point? from = null;
            Level above;
            if (Spawner.Levels != null && Spawner.Levels.TryGetValue(floor - 1, out above) && above != this && above.StairsDown != null
                && above.width == width && above.height == height && roomWidth > 0 && roomHeight > 0)
            {
                // Start where the floor above goes down.
                from = new Point((above.StairsDown.X - 1) / roomWidth, (above.StairsDown.Y - 1) / roomHeight);
            }
            Generator.Generate(from);
        }

        /// <summary>
        /// Makes this the floor being played: turns start afresh.
        /// </summary>
        public void Activate()
        {
            IsActive = true;
            turnHandler.Current = null;
        }

        /// <summary>
        /// The player leaves this floor: nothing on it is seen or takes a turn any more.
        /// </summary>
        public void Deactivate()
        {
            IsActive = false;
            turnHandler.Current = null;
            LitTiles = null;
        }

        public void Shrine(Altar altar)
        {
            if (OnShrine != null)
                OnShrine(altar);
        }

        public void InvokeRespawn()
        {
            if (OnRespawn != null)
                OnRespawn();
        }

        #endregion

        #region Entities

        /// <summary>
        /// Adds an entity to this floor: it is listed, stands on its tile (when it has a position),
        /// and a mobile takes turns here.
        /// </summary>
        public virtual void RegisterEntity(IEntity ent, bool hasPosition = true)
        {
            if (ent == null)
                return;
            if (ent.World != null && ent.World != this)
                ent.World.UnloadEntity(ent, false);
            if (!entities.ContainsKey(ent.ID) || entities[ent.ID] != ent)
            {
                entities[ent.ID] = ent;
                ent.OnMove += Entity_OnMove;
                IMobile mob = ent as IMobile;
                if (mob != null)
                {
                    turnHandler.RegisterEntity(mob);
                    mob.OnDeath += Mobile_OnDeath;
                }
            }
            ent.World = this;
            unloadQueue.Remove(ent);
            if (hasPosition)
                Place(ent, ent.Position);
        }

        /// <summary>
        /// Takes an entity off this floor.
        /// </summary>
        /// <param name="despawn">True when the entity is gone for good, false when it goes on elsewhere (a floor, an inventory).</param>
        public void UnloadEntity(IEntity ent, bool despawn = true)
        {
            if (ent == null)
                return;
            Unplace(ent);
            unloadQueue.Remove(ent);
            IEntity listed;
            if (entities.TryGetValue(ent.ID, out listed) && listed == ent)
            {
                entities.Remove(ent.ID);
                ent.OnMove -= Entity_OnMove;
                IMobile mob = ent as IMobile;
                if (mob != null)
                {
                    turnHandler.UnloadEntity(mob);
                    mob.OnDeath -= Mobile_OnDeath;
                }
            }
            if (ent.World == this)
                ent.World = null;
            if (despawn)
                Spawner.DespawnEntity(ent);
        }

        /// <summary>
        /// Takes an entity off the floor without ending it (an item picked up or thrown).
        /// </summary>
        public void RemoveEntity(IEntity ent)
        {
            UnloadEntity(ent, false);
        }

        /// <summary>
        /// Asks for an entity to be unloaded once the current turn is done.
        /// </summary>
        public void MarkForUnload(IEntity ent)
        {
            if (ent != null && entities.ContainsKey(ent.ID))
                unloadQueue.Add(ent);
        }

        /// <summary>
        /// Unloads the entities marked for unloading.
        /// </summary>
        public void UnloadEntities()
        {
            foreach (IEntity ent in unloadQueue.ToList())
                UnloadEntity(ent, true);
        }

        /// <summary>
        /// Whether a creature or object here is still playing its death (turns wait for it).
        /// </summary>
        public bool HasDyingEntities()
        {
            return entities.Values.OfType<IAttackable>().Any(a => a.IsDying);
        }

        public IEntity FindEntity(Type type)
        {
            return entities.Values.FirstOrDefault(e => type.IsInstanceOfType(e));
        }

        public IEnumerable<IEntity> FindEntities(Type type)
        {
            return entities.Values.Where(e => type.IsInstanceOfType(e)).ToList();
        }

        private void Place(IEntity ent, Point to)
        {
            Unplace(ent);
            if (OutOfBounds(to.X, to.Y))
                return;
            entityGrid[to.X, to.Y].Add(ent);
            placed[ent] = to;
        }

        private void Unplace(IEntity ent)
        {
            Point at;
            if (placed.TryGetValue(ent, out at))
            {
                entityGrid[at.X, at.Y].Remove(ent);
                placed.Remove(ent);
            }
        }

        private void Entity_OnMove(IEntity entity, ref Point to, bool validateMove, bool checkReachable)
        {
            IMobile mob = entity as IMobile;
            bool player = mob != null && mob.IsPlayer;
            // Without clipping too, the player stays on the floor: off it, it is on no tile and no turn comes to it
            if (validateMove && to != entity.Position && !CanMoveTo(entity, to, checkReachable, player) || player && OutOfBounds(to.X, to.Y))
            {
                to = entity.Position;
                return;
            }
            Point from;
            bool wasPlaced = placed.TryGetValue(entity, out from);
            Place(entity, to);
            if (wasPlaced && from == to)
                return;
            if (wasPlaced)
            {
                foreach (ITileEntity te in entityGrid[from.X, from.Y].OfType<ITileEntity>().ToList())
                    te.OnMoveOff(entity);
            }
            if (OutOfBounds(to.X, to.Y))
                return;
            Stairs stairs = null;
            foreach (ITileEntity te in entityGrid[to.X, to.Y].OfType<ITileEntity>().ToList())
            {
                if (te == entity)
                    continue;
                te.OnMoveOnto(entity);
                if (te is Stairs)
                    stairs = (Stairs)te;
            }
            if (player && stairs != null && OnZone != null && entity.World == this)
            {
                OnZone(this, stairs.Down ? floor + 1 : floor - 1);
                // When the zoning took the player to the other floor, it stays where it was placed there.
                if (entity.World != this)
                    to = entity.Position;
            }
        }

        private void Mobile_OnDeath(IMobile mobile, IMobile killedBy, IEnumerable<IEntity> allSources)
        {
            bool cancelUnload = false;
            if (OnMobileDeath != null)
                OnMobileDeath(mobile, killedBy, allSources, ref cancelUnload);
            if (!cancelUnload)
                MarkForUnload(mobile);
        }

        #endregion

        #region Movement

        public bool CanMoveTo(IEntity entity, int x, int y, bool checkReachable, bool ignoreCutsceneTriggers)
        {
            return CanMoveTo(entity, new Point(x, y), checkReachable, ignoreCutsceneTriggers);
        }

        /// <summary>
        /// Whether an entity can move onto a tile: it is on the floor and can be walked on, and no one
        /// and nothing that blocks stands there.
        /// </summary>
        /// <param name="checkReachable">True to also require a way there: a step that cuts no corner
        /// when the tile is next to the entity, a path found by the path finder when it is farther.</param>
        public bool CanMoveTo(IEntity entity, Point to, bool checkReachable, bool ignoreCutsceneTriggers = false)
        {
            if (!CanStand(entity, to, false, ignoreCutsceneTriggers))
                return false;
            if (!checkReachable || to == entity.Position)
                return true;
            Point from = entity.Position;
            if (Math.Abs(to.X - from.X) <= 1 && Math.Abs(to.Y - from.Y) <= 1)
                return Reachable(to.X, to.Y, from);
            IMobile mob = entity as IMobile;
            var path = GetPath(from, to, ignoreCutsceneTriggers, mob != null && mob.IsPlayer);
            return path != null && path.Count > 0;
        }

        /// <summary>
        /// Whether an entity can step from one tile onto the next one.
        /// </summary>
        /// <param name="allowPosessionMove">True to let the step end on a body that has not been taken away yet.</param>
        public bool CanMoveTo(IEntity entity, Point from, ref Point to, bool allowPosessionMove = false, bool ignoreCutsceneTriggers = true)
        {
            return CanStand(entity, to, allowPosessionMove, ignoreCutsceneTriggers) && (from == to || Reachable(to.X, to.Y, from));
        }

        private bool CanStand(IEntity entity, Point to, bool allowPosessionMove, bool ignoreCutsceneTriggers)
        {
            if (OutOfBounds(to.X, to.Y))
                return false;
            Tile tile = this[to.X, to.Y];
            if (!tile.IsWalkable)
                return false;
            IMobile mover = entity as IMobile;
            if (!ignoreCutsceneTriggers && tile.HasCutsceneTriggers && (mover == null || !mover.IsPlayer))
                return false;
            foreach (IEntity other in tile.Entities)
            {
                if (other == entity)
                    continue;
                if (other is IEntityBlocker)
                {
                    if (((IEntityBlocker)other).BlocksEntity(entity))
                        return false;
                    continue;
                }
                IMobile mob = other as IMobile;
                if (mob != null)
                {
                    if (!mob.IsDead || !allowPosessionMove)
                        return false;
                    continue;
                }
                IStaticObject obj = other as IStaticObject;
                if (obj != null && obj.BlocksMovement)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Whether something stands in the way on any tile of an area.
        /// </summary>
        /// <param name="asPlayer">True to judge the entity blockers (such as glitch doors) as the player meets them.</param>
        /// <param name="onlyMovementBlockers">True to count only what blocks movement (creatures and solid objects);
        /// false to count any entity.</param>
        /// <param name="ignoreItems">True to not count items lying on the floor.</param>
        public bool HasBlockers(int x, int y, int width, int height, bool asPlayer = false, bool onlyMovementBlockers = false,
            bool ignoreItems = false)
        {
            IEntity playerMobile = asPlayer && Engine.Player != null ? Engine.Player.Mobile : null;
            for (int ty = y; ty < y + height; ty++)
            {
                for (int tx = x; tx < x + width; tx++)
                {
                    if (OutOfBounds(tx, ty))
                        continue;
                    foreach (IEntity e in entityGrid[tx, ty])
                    {
                        if (e is IItem)
                        {
                            if (ignoreItems)
                                continue;
                            return true;
                        }
                        if (e is IEntityBlocker)
                        {
                            if (((IEntityBlocker)e).BlocksEntity(playerMobile))
                                return true;
                            continue;
                        }
                        if (!onlyMovementBlockers)
                            return true;
                        if (e is IMobile || (e is IStaticObject && ((IStaticObject)e).BlocksMovement))
                            return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region Queries

        public IEnumerable<IEntity> GetEntitiesAround(int x, int y, int width = 1, int height = 1)
        {
            var result = new List<IEntity>();
            for (int ty = Math.Max(0, y); ty < Math.Min(TileHeight, y + height); ty++)
                for (int tx = Math.Max(0, x); tx < Math.Min(TileWidth, x + width); tx++)
                    result.AddRange(entityGrid[tx, ty]);
            return result;
        }

        /// <summary>
        /// The entities within <see cref="AroundRange"/> tiles of an entity, the entity included.
        /// </summary>
        public IEnumerable<IEntity> GetEntitiesAround(IEntity entity)
        {
            return GetEntitiesAround(entity.X - AroundRange, entity.Y - AroundRange, AroundRange * 2, AroundRange * 2);
        }

        public IEnumerable<IItem> GetItemsAround(IEntity entity, bool visibleOnly = false)
        {
            return GetEntitiesAround(entity).OfType<IItem>().Where(i => !visibleOnly || IsVisible(i.Position)).ToList();
        }

        /// <param name="includeSelf">True to list the mobile itself too.</param>
        /// <param name="visibleOnly">True for only the mobiles the player sees.</param>
        /// <param name="livingOnly">True to leave out the dead.</param>
        public IEnumerable<IMobile> GetMobilesAround(IMobile mobile, bool includeSelf = false, bool visibleOnly = false, bool livingOnly = false)
        {
            return GetEntitiesAround(mobile).OfType<IMobile>()
                .Where(m => (includeSelf || m != mobile) && (!visibleOnly || m.IsVisible) && (!livingOnly || !m.IsDead)).ToList();
        }

        /// <param name="visibleOnly">True for only the mobiles the player sees.</param>
        /// <param name="livingOnly">True to leave out the dead.</param>
        /// <param name="includePlayer">False to leave out the player's mobile.</param>
        public IEnumerable<IMobile> GetMobiles(int x, int y, int width, int height, bool visibleOnly = false, bool livingOnly = false,
            bool includePlayer = true)
        {
            return GetEntitiesAround(x, y, width, height).OfType<IMobile>()
                .Where(m => (!visibleOnly || m.IsVisible) && (!livingOnly || !m.IsDead) && (includePlayer || !m.IsPlayer)).ToList();
        }

        /// <summary>
        /// The mobiles on a set of tiles.
        /// </summary>
        /// <param name="visibleOnly">True for only the mobiles the player sees.</param>
        /// <param name="anyTile">When no tiles are given: true to search the whole floor, false for the lit tiles.</param>
        /// <param name="explicitVisibility">The tiles to search.</param>
        public IEnumerable<IMobile> GetMobiles(bool visibleOnly = false, bool anyTile = false, IEnumerable<Point> explicitVisibility = null)
        {
            return EntitiesOn(anyTile, explicitVisibility).OfType<IMobile>().Where(m => !visibleOnly || m.IsVisible).ToList();
        }

        public IEnumerable<IMobile> GetMobiles(bool visibleOnly, bool anyTile, Point tile)
        {
            return GetMobiles(visibleOnly, anyTile, new[] { tile });
        }

        /// <summary>
        /// What can be hit on an area.
        /// </summary>
        /// <param name="livingOnly">True to leave out the dead and the destroyed.</param>
        public IEnumerable<IAttackable> GetTargets(int x, int y, int width = 1, int height = 1, bool livingOnly = false)
        {
            return GetEntitiesAround(x, y, width, height).OfType<IAttackable>().Where(a => !livingOnly || !a.IsDead).ToList();
        }

        /// <summary>
        /// What can be hit on a set of tiles; the parameters are those of <see cref="GetMobiles(bool, bool, IEnumerable{Point})"/>.
        /// </summary>
        public IEnumerable<IAttackable> GetTargets(bool visibleOnly, bool anyTile, IEnumerable<Point> tiles)
        {
            return EntitiesOn(anyTile, tiles).OfType<IAttackable>().Where(a => !visibleOnly || IsVisible(a.Position)).ToList();
        }

        private IEnumerable<IEntity> EntitiesOn(bool anyTile, IEnumerable<Point> tiles)
        {
            if (tiles == null)
            {
                if (anyTile)
                    return entities.Values.Where(e => placed.ContainsKey(e)).ToList();
                tiles = LitTiles ?? Enumerable.Empty<Point>();
            }
            var result = new List<IEntity>();
            foreach (Point p in new HashSet<Point>(tiles))
            {
                if (!OutOfBounds(p.X, p.Y))
                    result.AddRange(entityGrid[p.X, p.Y]);
            }
            return result;
        }

        #endregion

        #region Saving

        public string GetSaveFilename()
        {
            return "floor" + floor.ToString(CultureInfo.InvariantCulture);
        }

        public virtual XElement Save()
        {
            var inv = CultureInfo.InvariantCulture;
            var root = new XElement("Level",
                new XAttribute("index", floor.ToString(inv)),
                new XAttribute("width", width.ToString(inv)),
                new XAttribute("height", height.ToString(inv)),
                new XAttribute("roomWidth", roomWidth.ToString(inv)),
                new XAttribute("roomHeight", roomHeight.ToString(inv)),
                new XAttribute("tileWidth", TileWidth.ToString(inv)),
                new XAttribute("tileHeight", TileHeight.ToString(inv)),
                new XAttribute("seed", seed.ToString(inv)),
                new XAttribute("baseHazard", BaseHazard.ToString(inv)),
                new XAttribute("tutorial", Tutorial),
                new XAttribute("color", Color.PackedValue.ToString(inv)),
                new XAttribute("stairsUp", (StairsUp != null ? StairsUp.ID : -1).ToString(inv)),
                new XAttribute("stairsDown", (StairsDown != null ? StairsDown.ID : -1).ToString(inv)));

            // Three bytes a tile: type, graphic, explored.
            var bytes = new byte[TileWidth * TileHeight * 3];
            int i = 0;
            for (int y = 0; y < TileHeight; y++)
            {
                for (int x = 0; x < TileWidth; x++)
                {
                    bytes[i++] = (byte)tiles[x, y].Type;
                    bytes[i++] = (byte)tiles[x, y].Graphics;
                    bytes[i++] = (byte)(tiles[x, y].Explored ? 1 : 0);
                }
            }
            root.Add(new XElement("Tiles", Convert.ToBase64String(bytes)));
            root.Add(entitySeedGenerator.ToXml("entitySeeds"));

            var metaInfo = new MetaInformation();
            foreach (var pair in meta)
                metaInfo[pair.Key] = pair.Value;
            root.Add(metaInfo.ToXml("meta"));

            var ents = new XElement("Entities");
            foreach (IEntity ent in entities.Values)
            {
                if (ent.CanSave && !unloadQueue.Contains(ent))
                    ents.Add(ent.Save());
            }
            root.Add(ents);
            return root;
        }

        public virtual void Load(XElement xml)
        {
            var inv = CultureInfo.InvariantCulture;
            Func<string, int> attr = name => int.Parse(xml.Attribute(name).Value, inv);
            floor = attr("index");
            width = attr("width");
            height = attr("height");
            roomWidth = attr("roomWidth");
            roomHeight = attr("roomHeight");
            seed = attr("seed");
            BaseHazard = attr("baseHazard");
            Tutorial = bool.Parse(xml.Attribute("tutorial").Value);
            Color = new Color(uint.Parse(xml.Attribute("color").Value, inv));
            stairsUpID = long.Parse(xml.Attribute("stairsUp").Value, inv);
            stairsDownID = long.Parse(xml.Attribute("stairsDown").Value, inv);

            int tw = attr("tileWidth"), th = attr("tileHeight");
            CreateTiles(tw, th);
            byte[] bytes = Convert.FromBase64String(xml.Element("Tiles").Value);
            int i = 0;
            for (int y = 0; y < th; y++)
            {
                for (int x = 0; x < tw; x++)
                {
                    tiles[x, y] = new Tile((TileType)bytes[i]) { Graphics = (TileGraphic)bytes[i + 1], Explored = bytes[i + 2] != 0 };
                    i += 3;
                }
            }
            entitySeedGenerator = new Xorshift(SeedGenerator.GetSeed(seed, 0)).FromXml(xml.ElementByName("entitySeeds"));

            meta.Clear();
            var metaElement = xml.ElementByName("meta");
            if (metaElement != null)
            {
                foreach (var pair in new MetaInformation().FromXml(metaElement))
                    meta[pair.Key] = pair.Value;
            }

            var loaded = new List<IEntity>();
            foreach (XElement el in xml.Element("Entities").Elements())
            {
                loaded.Add(Spawner.SpawnEntityFromXml(el, el.Attribute("type").Value, this,
                    long.Parse(el.Attribute("id").Value, inv)));
            }
            foreach (IEntity ent in loaded)
                ent.PostLoad();
            ResolveStairs();
        }

        /// <summary>
        /// Called once the whole save is loaded and the entities of all floors are joined up.
        /// </summary>
        public virtual void OnFinishLoad()
        {
            ResolveStairs();
            DisposeChunks();
        }

        private void ResolveStairs()
        {
            IEntity ent;
            if (stairsUpID >= 0 && entities.TryGetValue(stairsUpID, out ent))
                StairsUp = ent as Stairs;
            if (stairsDownID >= 0 && entities.TryGetValue(stairsDownID, out ent))
                StairsDown = ent as Stairs;
        }

        #endregion

        #region Properties

        public int Floor { get { return floor; } }
        public int Seed { get { return seed; } }
        public int TileWidth { get { return tiles == null ? 0 : tiles.GetLength(0); } }
        public int TileHeight { get { return tiles == null ? 0 : tiles.GetLength(1); } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        public int RoomWidth { get { return roomWidth; } }
        public int RoomHeight { get { return roomHeight; } }

        public int BaseHazard { get; set; }
        public bool Tutorial { get; set; }
        public bool IsActive { get; private set; }
        public Color Color { get; set; }
        public LevelGenerator Generator { get; set; }
        public TurnHandler TurnHandler { get { return turnHandler; } }
        public Random EntitySeedGenerator { get { return entitySeedGenerator; } }
        public Dictionary<long, IEntity> Entities { get { return entities; } }
        public Dictionary<string, dynamic> Meta { get { return meta; } }
        public HashSet<Point> LitTiles { get; set; }
        public Stairs StairsUp { get; set; }
        public Stairs StairsDown { get; set; }

        /// <summary>
        /// Where the player comes back after dying here: beside the respawn portal, on a floor that has one.
        /// </summary>
        public Point? RespawnLocation
        {
            get
            {
                if (!meta.ContainsKey("respawnPortalPos"))
                    return null;
                Point portal = meta["respawnPortalPos"];
                return new Point(portal.X + 1, portal.Y);
            }
        }

        /// <summary>
        /// The merchant's shop can be on the ordinary floors past the first.
        /// </summary>
        public bool CanSpawnShop
        {
            get { return !Tutorial && floor >= 2 && floor <= 11; }
        }

        /// <summary>
        /// The Cratefish King holds court on one ordinary floor of a game, picked from the game's seed.
        /// </summary>
        public bool CanSpawnKing
        {
            get { return !Tutorial && floor == 3 + SeedGenerator.GetSeed(Engine.Seed, -1) % 8; }
        }

        #endregion
    }
}
