using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using System;
using MidBoss.Environments;
using MidBoss.Entities;
using MidBoss.GUI;

namespace MidBoss.Combat
{
    /// <summary>
    /// A game action that spawns an entity into the level.
    /// </summary>
    public class SpawnAction : GameAction
    {
        private int x;
        private int y;
        private bool relative;
        private SpawnableEntity spawnable;
        private IMobile locationSource;

        /// <summary>
        /// An event raised when the action has deemed it's time for the
        /// entity to be shown BUT before the entity is shown. Can be used
        /// to make last-second changes to the entity's data.
        /// </summary>
        public event EntitySpawnedHandler OnSpawn;
        /// <summary>
        /// Gets the entity that was spawned by this action.
        /// </summary>
        public IEntity SpawnedEntity { get; protected set; }

        /// <summary>
        /// Creates a new instance of the SpawnAction class with the given sources,
        /// location and spawnable entity.
        /// </summary>
        /// <param name="locationSource">
        /// The entity used as the location source for the spawn.
        /// </param>
        /// <param name="spawnSource">
        /// The entity that will be the "source" for the spawn, typically the summoner.
        /// </param>
        /// <param name="x">
        /// The X position where the entity should be spawned.
        /// </param>
        /// <param name="y">
        /// The Y position where the entity should be spawned.
        /// </param>
        /// <param name="relative">
        /// Indicates whether the above X,Y coordinates are relative to the position
        /// of locationSource or absolute coordinates.
        /// </param>
        /// <param name="spawnable">
        /// The spawnable entity to use for spawning.
        /// </param>
        public SpawnAction(IMobile locationSource, IMobile spawnSource, int x, int y, bool relative, SpawnableEntity spawnable)
            : base(spawnSource)
        {
            this.x = x;
            this.y = y;
            this.relative = relative;
            this.spawnable = spawnable;
            this.locationSource = locationSource;
        }

        /// <summary>
        /// Start the action.
        /// </summary>
        public override void Start()
        {
            base.Start();
            // A dead source cancels the spawn. A null source does not.
            if (Source != null && Source.IsDead)
            {
                Cancel();
            }
            else
            {
                // The level comes from Source, or from locationSource when Source is null.
                Level level = (this.Source ?? this.locationSource).World;
                if (level != null)
                {
                    Point loc = GetSpawnLocation;
                    // The entity is built before the placement check. If the tile is refused,
                    // SpawnedEntity stays null and nothing is added to the level.
                    IEntity summoned = Spawner.SpawnEntity(spawnable, loc.X, loc.Y, null, true);
                    if (level.CanMoveTo(summoned, loc.X, loc.Y, false, false))
                    {
                        // The seed is drawn from the level's generator, so each spawn's randomness
                        // follows the level's sequence.
                        summoned.Seed = level.EntitySeedGenerator.Next();
                        summoned.Direction = Entity.RandomDirection(Entity.GetRandom(summoned));
                        SpawnedEntity = summoned;
                    }
                }
                // Raised before the entity is added, so handlers can still change it. It is also
                // raised when placement failed, and then handlers receive a null entity.
                if (OnSpawn != null)
                {
                    OnSpawn(SpawnedEntity, Source);
                }
                if (SpawnedEntity != null)
                {
                    // SpawnedEntity is only set inside the level != null branch, so level is
                    // non-null here.
                    Spawner.AddEntityToLevel(SpawnedEntity, level);
                }
            }
        }

        /// <summary>
        /// Gets the spawn location of this action's entity.
        /// </summary>
        public Point GetSpawnLocation
        {
            get
            {
                int x,y;
                // Relative coordinates are offsets from locationSource. For example, a source at
                // (10, 4) with x = -1 and y = 2 gives (9, 6).
                if (relative)
                {
                    x = this.locationSource.X + this.x;
                    y = this.locationSource.Y + this.y;
                }
                else
                {
                    x = this.x;
                    y = this.y;
                }
                return new Point(x, y);
            }
        }

        /// <summary>
        /// Update the action.
        /// </summary>
        public override void Update(TimeSpan totalGameTime)
        {
        }

        /// <summary>
        /// Returns whether this action causes the game to pause.
        /// </summary>
        public override bool Pauses { get { return true; } }

        /// <summary>
        /// Gets whether the action has ended.
        /// </summary>
        public override bool Ended { get { return base.Ended || this.started; } }
    }
}
