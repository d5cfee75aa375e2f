/*
 * Callback signature reporting a newly spawned entity and the mobile that spawned it.
 */
using MidBoss.Entities;

namespace MidBoss.Combat
{
    public delegate void EntitySpawnedHandler(IEntity entity, IMobile spawnedBy);
}
