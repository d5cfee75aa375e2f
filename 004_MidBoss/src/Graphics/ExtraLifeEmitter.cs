/*
 * A single "1UP" sprite shown above an entity. The constructor places it at the entity's position
 * raised by the entity's world height plus the texture's height in world units, and marks it
 * always visible. Start adds the emitter to the particle system and emits one particle. The
 * particle then rises at an eased speed that shrinks with its energy, and fades in the last 0.125
 * of that energy.
 */
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Combat;
using MidBoss.Entities;
using System;
using ParticleSystem = Galsavel.Framework.Xna.Particles.ParticleSystem;

namespace MidBoss.Graphics
{
    public class ExtraLifeEmitter : Emitter, IEmitter {
        private SineEase ease = new SineEase();

        public ExtraLifeEmitter(IEntity source)
            : base(Engine.ParticleSystem, Renderer.EntityToWorld(source) + (new Vector3D(0, Renderer.EntityWorldHeight(source) + 
                Renderer.EntityWorldHeight(Resources.GetTexture("1UP").Height), 0)), Resources.GetTexture("1UP"), BlendState.AlphaBlend) {
                AlwaysVisible = true;
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed) {
            // Energy drains at 0.75 per second.
            particle.Energy -= (float)elapsed.TotalSeconds * 0.75f;
            // Opacity stays full until energy reaches 0.125, then scales linearly; for example,
            // energy 0.0625 gives half opacity.
            particle.Color = Color * Alpha * Calc.Clamp(particle.Energy / 0.125f, 0, 1);
            
            // Upward speed follows the eased energy and reaches at most 2 when the eased value is
            // 1.
            particle.Velocity.Y = ease.EaseF(particle.Energy) * 2f;
        }

        public void Start() {
            Engine.ParticleSystem.Add(this);
            EmitParticle();
        }

        public bool AlwaysVisible { get; set; }
        public bool IsAttackEmitter { get; set; }

        Vector3D IEmitter.Position {
            get { return base.Position; }
            set { base.Position = value; }
        }
    }
}
