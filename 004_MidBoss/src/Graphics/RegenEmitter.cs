/*
 * Spawns regeneration particles around an entity at a fixed interval, with a default texture and
 * additive blending when none is given. Each particle gets a fixed Y velocity and a random size.
 */
using System;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    public class RegenEmitter : RandomEmitter
    {
        public RegenEmitter(IEntity entity, SourceTexture texture = null, BlendState blend = null) 
            : base(entity, texture ?? Resources.GetTexture("particle_regeneration"), blend ?? BlendState.Additive)
        {
            Rotate = false;
            EmitInterval = TimeSpan.FromSeconds(0.6);
            Padding = new Vector2(8, 0);
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            base.UpdateParticle(particle, elapsed.Multiply(0.9));
        }

        public override Particle EmitParticle()
        {
            var particle = base.EmitParticle();

            particle.Velocity = new Vector3(0, 0.33f, 0);
            // NextDouble returns a value in [0, 1), so sizes fall in [0.5, 0.75); for example, a
            // draw of 0.4 gives 0.6.
            particle.Size = (float)Random.NextDouble() * 0.25f + 0.5f;

            return particle;
        }
    }
}
