/*
 * An ImpactEmitter whose particles launch within a narrower speed band and vary in size. Update,
 * fade and Start are inherited unchanged.
 */
using System;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    public class InfernoEmitter : ImpactEmitter
    {
        public InfernoEmitter(Vector3D position, SourceTexture texture = null, int count = 40) :
            base(position, texture, count)
        { }

        public InfernoEmitter(IEntity entity, SourceTexture texture = null, int count = 40) :
            this(Renderer.EntityToWorld(entity), texture, count)
        { }

        public override Particle EmitParticle()
        {
            Particle p = base.EmitParticle();
            // This is a fresh random draw, separate from the one the base class used for the
            // starting angle.
            float speed = (float)this.Random.NextDouble();
            Vector2 randomVector = RandomVector.Vector2(this.Random);
            // The speed factor runs from 0.85 to 1 instead of the base 0.5 to 1, and Speed is not
            // applied. Tag is reset so UpdateParticle rescales this velocity rather than the base
            // one.
            p.Velocity = (speed * 0.15f + 0.85f) * new Vector3(randomVector.X, 0, randomVector.Y) * 4.5f * this.Spread;
            p.Tag = p.Velocity;
            // The base size is scaled by 0.7 to 1.3. A draw of 0.5 leaves it unchanged.
            p.Size *= 0.7f + speed * 0.6f;
            return p;
        }
    }
}
