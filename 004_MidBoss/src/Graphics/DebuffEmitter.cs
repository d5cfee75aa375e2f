/*
 * A fear-style debuff effect that tracks an entity. Start records the entity's world height,
 * attaches the emitter to the entity, registers it with the particle system and emits one
 * particle. Each frame Update advances a single emitter-wide clock. UpdateParticle uses that clock
 * to move the particle from 1.25 to 0.5 entity heights above the entity, fade it over the second
 * half, and kill it once the 0.6 second emit duration has passed.
 */
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Combat;
using MidBoss.Entities;
using System;
using ParticleSystem = Galsavel.Framework.Xna.Particles.ParticleSystem;

namespace MidBoss.Graphics
{
    public class DebuffEmitter : Emitter, IEmitter {
        private IEntity entity;
        /// <summary>
        /// Emitter-wide elapsed time, so every particle shares the same progress regardless of when
        /// it was emitted.
        /// </summary>
        private TimeSpan time;
        /// <summary>
        /// Only set in Start; if particles update before Start runs it is zero and the vertical
        /// offset collapses to the entity's base.
        /// </summary>
        private double entityHeight;
        private EasingFormula ease;
        private bool isAttack;

        public DebuffEmitter(IEntity entity, SourceTexture texture = null)
            : base(Engine.ParticleSystem, Renderer.EntityToWorld(entity), texture ?? Resources.GetTexture("particle_fear_debuff"), BlendState.AlphaBlend) {
                this.entity = entity;

                EmitDuration = TimeSpan.FromSeconds(0.6);

                ease = new SineEase();
        }

        public override void Update(TimeSpan elapsed) {
            time += elapsed;
            base.Update(elapsed);
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed) {
            // Normalized progress; for example 0.3 s elapsed of 0.6 s gives t = 0.5.
            float t = (float)Calc.Clamp(time.Divide(EmitDuration), 0d, 1d);
            particle.Position = Renderer.EntityToWorld(entity);

            // The vertical motion finishes at three quarters of the duration; t = 0.375 gives
            // riseTime 0.5, and anything past t = 0.75 stays at 1.
            float riseTime = Calc.Clamp((float)t / 0.75f, 0f, 1f);
            particle.Position.Y += Calc.Lerp(1.25, 0.50, ease.EaseF(riseTime)) * entityHeight;

            // Fading starts halfway; t = 0.75 gives alphaTime 0.5, so the colour is multiplied by
            // 0.5.
            float alphaTime = Calc.Clamp((t - 0.50f) / 0.50f, 0f, 1f);
            particle.Color = Color * (1f - alphaTime);

            if(t >= 1f)
                particle.Dead = true;
        }

        public override Particle EmitParticle() {
            Particle particle = base.EmitParticle();
            particle.Position = Renderer.EntityToWorld(entity);
            return particle;
        }

        public void Start() {
            entityHeight = Renderer.EntityWorldHeight(entity);
            entity.AttachEmitter(this);
            Engine.ParticleSystem.AddScaled(this);
            EmitParticle();
        }

        public bool AlwaysVisible { get; set; }
        public bool IsAttackEmitter { 
            get {  return isAttack; } 
            set { isAttack = value; }
        }

        Vector3D IEmitter.Position {
            get { return base.Position; }
            set { base.Position = value; }
        }
    }
}
