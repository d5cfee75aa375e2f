/*
 * A flame-like burst rising along Vector3.Up that emits every 0.0025 s for a caller-given
 * duration. Each particle spins, keeps accelerating along the emitter direction and shrinks by
 * roughly its own lifetime fraction each frame. The constructor registers the emitter with the
 * particle system unless start is false, in which case the caller calls Start. The position starts
 * at zero and is expected to be set through IEmitter.Position.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MidBoss.Graphics
{
    public class DepossessEmitter : DirectionalEmitter, IEmitter {
        private static readonly TimeSpan particleLifetime = TimeSpan.FromSeconds(0.5);
        
        public DepossessEmitter(TimeSpan duration, SourceTexture texture = null, bool start = true)
            : base(Engine.ParticleSystem, Vector3.Zero, texture ?? Resources.GetTexture("particle_fire"),
                BlendState.Additive, Vector3.Up, 3f, particleLifetime, TimeSpan.FromSeconds(0.066),
                   TimeSpan.FromSeconds(0.066), 0.5f, 0f) {
            this.EmitDuration = duration;
            this.EmitInterval = TimeSpan.FromSeconds(0.0025);
            IsAttackEmitter = true;

            if(start) Start();
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed) {
            base.UpdateParticle(particle, elapsed);
            // Quarter turn per second (pi/2 radians).
            particle.Rotation += (float)elapsed.TotalSeconds / 2f * (float)Math.PI;
            // Adds Direction * Speed per second, so particles speed up along Direction instead of
            // moving at a constant rate.
            particle.Velocity += (float)elapsed.TotalSeconds * Direction * Speed;
            // Approximately exponential shrink; a 16 ms frame removes 0.016 / 0.5 = 3.2% of the
            // current size.
            particle.Size -= (float)elapsed.Divide(particleLifetime) * particle.Size;
        }

        public override Particle EmitParticle() {
            var particle = base.EmitParticle();
            // Randomizes each particle to between 50% and 100% of the base size.
            particle.Size *= (float)ParticleSystem.Random.NextDouble() * 0.5f + 0.5f;
            return particle;
        }

        public void Start() {
            Engine.ParticleSystem.AddScaled(this);
        }

        public bool AlwaysVisible { get; set; }
        public bool IsAttackEmitter { get; set; }

        Vector3D IEmitter.Position {
            get { return base.Position; }
            set { base.Position = value; }
        }
    }
}
