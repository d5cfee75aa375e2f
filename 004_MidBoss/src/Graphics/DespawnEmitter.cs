/*
 * Emits black smoke particles that rise from an entity for a given time. The emitter is a
 * DirectionalEmitter pointing up, with a spread sized to the entity's width. Each new particle is
 * lifted to a random height on the body and shrunk at random. Start registers the emitter with the
 * particle system and attaches it to the entity, either from the constructor or later by the
 * caller.
 */
using System;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    /// <summary>
    /// Dark wisps that rise off an entity's body while it fades out of the world.
    /// </summary>
    public class DespawnEmitter : DirectionalEmitter, IEmitter
    {
        private IEntity entity;

        /// <summary>
        /// The spread is half the entity's world width but at least 0.1. Particles live 0.5 s,
        /// fading in over 0.1 s and out over 0.3 s.
        /// </summary>
        public DespawnEmitter(IEntity entity, TimeSpan duration, SourceTexture texture = null, bool start = true)
            : base(Engine.ParticleSystem, Renderer.EntityToWorld(entity), texture ?? Resources.GetTexture("particle_smoke"), BlendState.AlphaBlend,
                  Vector3.Up, 0.5f, TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(0.1), TimeSpan.FromSeconds(0.3),
                  Math.Max(Renderer.EntityWorldWidth(entity) / 2, 0.1f), 0.1f)
        {
            this.entity = entity;
            Color = Color.Black;
            Size = 0.5f;
            EmitDuration = duration;
            EmitInterval = TimeSpan.FromSeconds(0.02);

            if (start)
            {
                // With start false the caller must call Start, or nothing is emitted.
                Start();
            }
        }

        public override Particle EmitParticle()
        {
            var particle = base.EmitParticle();

            // Rise off the whole body, not only its feet.
            particle.Position.Y += Random.NextDouble() * Renderer.EntityWorldHeight(entity);
            // Keeps LastPosition equal to the moved position, as DirectionalEmitter does after its
            // own offset.
            particle.LastPosition = particle.Position;
            // The factor runs from 0.5 up to 1; for example, NextDouble 0.4 gives 0.7.
            particle.Size *= (float)Random.NextDouble() * 0.5f + 0.5f;

            return particle;
        }

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
            entity.AttachEmitter(this);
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
