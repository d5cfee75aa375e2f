/*
 * Pins two additive starburst particles to an entity. They fade in quickly and spin in opposite
 * directions. Start registers the emitter, attaches it to the entity and emits the pair. Count at
 * emit time decides which of the two settings a particle gets.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    public class RareItemEmitter : Emitter, IEmitter
    {
        public RareItemEmitter(IEntity entity, Color color, float size) 
            : base(Engine.ParticleSystem, Renderer.EntityToWorld(entity), Resources.GetTexture("particle_starburst"), BlendState.Additive)
        {
            this.entity = entity;
            Color = color;
            Size = size;
            AlwaysVisible = true;
        }

        private IEntity entity;
        private bool isAttack;

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            // Tag holds the spin rate in radians per second, +1 or -1, so the two particles
            // counter-rotate. The rotation is wrapped to −π..π.
            particle.Rotation = Calc.Wrap(particle.Rotation + (float)elapsed.TotalSeconds * ((int)particle.Tag), -MathHelper.Pi, MathHelper.Pi);
            // Energy rises from 0 to full in 0.2 s and then stays clamped at 1.
            particle.Energy = Calc.Clamp(particle.Energy + (float)elapsed.TotalSeconds * 5, 0, 1);
            // Tag 1 shows at 0.9 of the emitter color, the other at 0.75, scaled further by energy
            // while fading in.
            particle.Color = Color * (((int)particle.Tag) == 1 ? 0.9f : 0.75f) * particle.Energy;
        }

        public override Particle EmitParticle()
        {
            var particle = base.EmitParticle();

            particle.CanOverflow = false;
            particle.Tag = Count == 1 ? 1 : -1;
            // When Count is not 1, the offset is multiplied by (-1, 2, -1). That gives (-0.05,
            // 0.025 + h/2, -0.05) for the first setting and (0.05, 0.05 + h, 0.05) for the other,
            // with h the entity's world height.
            particle.Position = Position + new Vector3D(-0.05f, 0.025f + Renderer.EntityWorldHeight(entity) * 0.5f, -0.05f) * (Count == 1 ? Vector3D.One : new Vector3D(-1, 2, -1));
            particle.Color = Color * (Count == 1 ? 0.9f : 0.75f);
            // Starting at zero energy makes the particle fade in, through UpdateParticle.
            particle.Energy = 0;

            return particle;
        }

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
            entity.AttachEmitter(this);
            EmitParticle();
            EmitParticle();
        }

        public bool AlwaysVisible { get; set; }

        public bool IsAttackEmitter
        {
            get { return isAttack; }
            set { isAttack = value; }
        }

        Vector3D IEmitter.Position
        {
            get { return Position; }
            set { Position = value; }
        }
    }
}
