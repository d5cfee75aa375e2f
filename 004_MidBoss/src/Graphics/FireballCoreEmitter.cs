/*
 * Draws the glowing core of a fireball as glow particles emitted every 0.033 seconds. On each
 * update every particle is pinned to the emitter's current position and Size. Start registers the
 * emitter with the particle system and emits one particle at once, so the core shows before the
 * first interval passes. Moving the emitter through IEmitter.Position drags its live particles
 * along on their next update.
 */
using System;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
    /// <summary>
    /// The glowing core of a fireball: flickering glows that stay at the position, sized by Size.
    /// </summary>
    public class FireballCoreEmitter : DirectionalEmitter, IEmitter
    {
        public FireballCoreEmitter(SourceTexture texture = null, BlendState blend = null)
            : base(Engine.ParticleSystem, Vector3D.Zero, texture ?? Resources.GetTexture("particle_fireball_core"), blend ?? BlendState.Additive,
                  Vector3.Zero, 0f, TimeSpan.FromSeconds(0.15), TimeSpan.Zero, TimeSpan.FromSeconds(0.1), 0f, 0f)
        {
            EmitInterval = TimeSpan.FromSeconds(0.033);
            IsAttackEmitter = true;
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            base.UpdateParticle(particle, elapsed);

            // The core follows the fireball rather than staying where it was emitted.
            particle.Position = Position;
            particle.LastPosition = Position;
            particle.Size = Size;
        }

        public override Particle EmitParticle()
        {
            var particle = base.EmitParticle();
            // New particles take the current Size at once instead of waiting for their first
            // update.
            particle.Size = Size;
            return particle;
        }

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
            EmitParticle();
        }

        public bool AlwaysVisible { get; set; }

        public bool IsAttackEmitter { get; set; }

        Vector3D IEmitter.Position
        {
            get { return Position; }
            set { Position = value; }
        }
    }
}
