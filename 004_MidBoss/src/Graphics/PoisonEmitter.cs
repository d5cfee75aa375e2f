/*
 * Emitter for poison particles that rise from an entity and sway as they climb. EmitParticle lifts
 * each new particle to a random height on the entity. UpdateParticle runs the base directional
 * motion, then replaces the horizontal velocity with a sine sway. IsAttackEmitter defaults to
 * false, so AddScaled applies no attack time scale unless a caller sets it.
 */
namespace MidBoss.Graphics
{
    using System;
    using Entities;
    using Galsavel.Framework.Xna;
    using Galsavel.Framework.Xna.Particles;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class PoisonEmitter : DirectionalEmitter, IEmitter
    {
        IEntity entity;

        public PoisonEmitter(IEntity entity, SourceTexture texture = null, bool start = true)
            : base(Engine.ParticleSystem, Vector3.Zero, texture ?? Resources.GetTexture("particle_poison"), BlendState.AlphaBlend, Vector3.Up, 0.5f, TimeSpan.FromSeconds(1.5), TimeSpan.FromSeconds(0.066), TimeSpan.FromSeconds(0.7), 0.4f, 0.2f)
        {
            EmitDuration = TimeSpan.Zero;
            EmitInterval = TimeSpan.FromSeconds(0.33);
            this.entity = entity;

            if (start)
                Start();
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            base.UpdateParticle(particle, elapsed);
            var perc = 1 - particle.Energy;
            // The sway peaks at ±0.2 and repeats 1.33 times per life; at perc 0.1875 the phase is
            // about a quarter cycle, giving X 0.2 and Z -0.2, a diagonal drift.
            particle.Velocity.X = (float)(Math.Sin(perc * MathHelper.TwoPi * 1.33) / 5f);
            particle.Velocity.Z = -particle.Velocity.X;
        }

        public override Particle EmitParticle()
        {
            var particle = base.EmitParticle();
            particle.Position.Y += (float)ParticleSystem.Random.NextDouble() * 0.67f * Renderer.EntityWorldHeight(entity);
            // LastPosition is set to match the raised start point.
            particle.LastPosition = particle.Position;
            return particle;
        }

        #region IEmitter

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
        }

        public bool AlwaysVisible { get; set; }

        public bool IsAttackEmitter { get; set; }

        Vector3D IEmitter.Position { get { return Position; } set { Position = value; } }

        #endregion
    }
}
