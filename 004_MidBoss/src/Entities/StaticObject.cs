/*
 * Base for entities that stay put: they block movement by default and skip palettizing and fog of
 * war, and an id makes their random generator reproducible.
 */
using Galsavel.Framework.Random;

namespace MidBoss.Entities
{
    public abstract class StaticObject : Entity, IStaticObject
    {
        public override bool Palettized { get { return false; } }

        public override bool FogOfWar { get { return false; } }

        public virtual bool BlocksMovement { get { return true; } }

        public virtual bool MustBeReachable { get { return false; } }

        public StaticObject(long? id = null)
            : base(id)
        {
            // Seeding from Engine.Seed and the id gives the same random sequence each time this
            // object is built with that engine seed and id; without an id, the parameterless
            // Xorshift constructor is used.
            if (id.HasValue)
                Random = new Xorshift(SeedGenerator.GetSeed(Engine.Seed, id.Value));
            else
                Random = new Xorshift();
        }
    }
}
