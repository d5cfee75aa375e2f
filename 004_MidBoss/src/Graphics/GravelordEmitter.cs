/*
 * Dark red smoke that rises from a point or from an entity's body. The position constructor
 * configures the smoke look: a 0.1 s emit interval, alpha 0.925, size 0.5 and an exponential
 * ease-out. The entity constructor places the emitter at the entity once, at construction, and
 * keeps the entity so emitted particles start at random heights on its body. As each particle
 * loses energy it shifts from dark to brighter red while its opacity falls by the eased amount.
 */
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using System;
using ParticleSystem = Galsavel.Framework.Xna.Particles.ParticleSystem;

namespace MidBoss.Graphics
{
    public class GravelordEmitter : SmokeEmitter, IEmitter
    {
        private IEntity entity;
        private TimeSpan time;

        private EasingFormula ease;

        public GravelordEmitter(Vector3D position)
            : base(Engine.ParticleSystem, position, Resources.GetTexture("particle_smoke")) {
                EmitInterval = TimeSpan.FromSeconds(0.1);
                Alpha = 0.925f;
                Color = new Color(64, 16, 16);
                Size = 0.5f;

                ease = new ExponentialEase(3, EaseMode.Out);
            }

        /// <summary>
        /// The position is taken once here; it is not updated if the entity moves later.
        /// </summary>
        public GravelordEmitter(IEntity entity)
            : this(Renderer.EntityToWorld(entity)) {
                this.entity = entity;
            }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed) {
            base.UpdateParticle(particle, elapsed);

            // t grows from 0 to 1 as energy falls; energy 0.5 gives t = 0.5 and a red channel of
            // 64 + 0.5 * 128 = 128.
            float t = 1f - particle.Energy;
            // Multiplying by 1 - ease(t) fades the particle out, and with an ease-out most of the
            // fading happens early in its life.
            particle.Color = Color.Lerp(new Color(64, 16, 16), new Color(192, 16, 16), t) *
                (1f - ease.EaseF(t));
        }

        public override void Update(TimeSpan elapsed) {
            time += elapsed;
            base.Update(elapsed);
        }

        public override Particle EmitParticle() {
            Particle particle = base.EmitParticle();
            // Start heights are spread over the lower 60% of the entity's height.
            if(entity != null) particle.Position.Y += Random.NextDouble() * Renderer.EntityWorldHeight(entity) * 0.6f;
            // Keeps only 30% of the base vertical speed so the smoke lingers near the body.
            particle.Velocity.Y = particle.Velocity.Y * 0.3f;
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
