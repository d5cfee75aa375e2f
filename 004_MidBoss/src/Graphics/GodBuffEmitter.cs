using System;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Environments.Gods;

namespace MidBoss.Graphics
{
    /// <summary>
    /// The lasting aura of a god's boon: the god's particles drift up around the blessed entity,
    /// small and sparse for a minor boon, large and dense for a major one.
    /// </summary>
    public class GodBuffEmitter : DirectionalEmitter, IEmitter
    {
        private IEntity entity;

        public GodBuffEmitter(IEntity entity, God god, bool minor)
            : base(Engine.ParticleSystem, Renderer.EntityToWorld(entity), Resources.GetTexture(god.ParticleResource + (minor ? "_small" : "")), god.ParticleBlend,
                  Vector3.Up, 0.33f, TimeSpan.FromSeconds(1.5), TimeSpan.FromSeconds(0.3), TimeSpan.FromSeconds(0.6), 0.35f, 0.05f)
        {
            this.entity = entity;
            EmitInterval = TimeSpan.FromSeconds(minor ? 0.5 : 0.25);
        }

        public override Particle EmitParticle()
        {
            var particle = base.EmitParticle();
            particle.Position.Y += Random.NextDouble() * 0.67 * Renderer.EntityWorldHeight(entity);
            particle.LastPosition = particle.Position;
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
