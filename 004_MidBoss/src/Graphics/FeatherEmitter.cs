/*
 * A one-shot burst of feathers. Start adds the emitter to the particle system and emits count
 * particles in the same frame, so a count of zero emits nothing. Each particle gets a random
 * horizontal spread, a small upward drift and a random starting angle. UpdateParticle drains its
 * energy over one second, fading and spinning it, and marks it dead at zero.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Color = Microsoft.Xna.Framework.Color;

namespace MidBoss.Graphics
{
    public class FeatherEmitter : Emitter, IEmitter {
        private int count;
        /// <summary>
        /// Energy drains by elapsed / 1 s each update, so a particle starting at energy 1 lasts one
        /// second.
        /// </summary>
        private TimeSpan particleDuration = TimeSpan.FromSeconds(1);

        private bool isAttack = true;

        public FeatherEmitter(SourceTexture texture, int count, BlendState blendState = null)
            : base(Engine.ParticleSystem, Vector3D.Zero, texture, blendState ?? BlendState.AlphaBlend) {
                this.count = count;
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed) {
            particle.Energy = Calc.Clamp(particle.Energy - (float)elapsed.Divide(particleDuration), 0, 1);
            particle.Color = Color * particle.Energy * Alpha;

            // Spins at half a turn, pi radians, per second.
            particle.Rotation += (float)elapsed.TotalSeconds / 2f * (float)(Math.PI * 2.0);

            if(particle.Energy <= 0)
                particle.Dead = true;
        }

        public override Particle EmitParticle() {
            var particle = base.EmitParticle();

            // X and Z speeds fall in the range -0.75 to 0.75.
            particle.Velocity.X = ((float)Random.NextDouble() - 0.5f) * 1.5f;
            particle.Velocity.Z = ((float)Random.NextDouble() - 0.5f) * 1.5f;
            // Upward speed falls in the range 0 to 0.25.
            particle.Velocity.Y = (float)Random.NextDouble() / 2f * 0.5f;

            // Offsetting the start by one velocity step spreads the burst immediately instead of
            // stacking every feather on the origin.
            particle.Position = Position + particle.Velocity;
            particle.Rotation = (float)Random.NextDouble() * (float)(2f * Math.PI);
            return particle;
        }

        public void Start() {
            Engine.ParticleSystem.AddScaled(this);

            for(int i = 0; i < count; i++)
                EmitParticle();
        }

        public bool AlwaysVisible { get; set; }

        public bool IsAttackEmitter { get { return isAttack; } set { isAttack = value; } }

        Vector3D IEmitter.Position {
            get { return base.Position; }
            set { base.Position = value; }
        }
    }
}
