/*
 * Emits flame particles every 0.01 seconds, each living 0.4 seconds. When a particle is emitted,
 * its launch velocity is scaled by Size; on each update it spins and shrinks with its Energy.
 * Start only registers the emitter with the particle system, so nothing shows until the first
 * emission interval runs.
 */
using System;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
    /// <summary>
    /// The flames of a fireball: short-lived flames that lick upward from a ball around the position.
    /// Size scales the flames and Spread the ball.
    /// </summary>
    public class FireballEmitter : DirectionalEmitter, IEmitter
    {
        private static readonly TimeSpan particleLifetime = TimeSpan.FromSeconds(0.4);

        public FireballEmitter(SourceTexture texture = null, BlendState blend = null)
            : base(Engine.ParticleSystem, Vector3D.Zero, texture ?? Resources.GetTexture("particle_fire"), blend ?? BlendState.Additive,
                  Vector3.Up, 0.5f, particleLifetime, TimeSpan.FromSeconds(0.05), TimeSpan.FromSeconds(0.25), 0.25f, 0.2f)
        {
            EmitInterval = TimeSpan.FromSeconds(0.01);
            IsAttackEmitter = true;
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            base.UpdateParticle(particle, elapsed);
            // Spins half a turn (pi radians) per second of elapsed time.
            particle.Rotation += (float)elapsed.TotalSeconds * MathHelper.Pi;
            // At Energy 1 the particle is full Size and at Energy 0 half of it, so Size 2 and
            // Energy 0.5 give 2 * 0.75 = 1.5.
            particle.Size = Size * (0.5f + particle.Energy * 0.5f);
        }

        public override Particle EmitParticle()
        {
            var particle = base.EmitParticle();
            // Scaling velocity by Size makes a bigger fireball throw its flames proportionally
            // farther.
            particle.Velocity *= Size;
            return particle;
        }

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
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
