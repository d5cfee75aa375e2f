/*
 * Draws a pulsing shield glow that tracks an entity: Start registers the emitter with the particle
 * system, attaches it to the entity and emits one particle. On each update the particle fades in
 * or out depending on Done, pulses its opacity over accumulated time, moves to the entity's
 * mid-height and takes its size from the entity's portrait. Once Done is set and the particle has
 * faded out, it is marked dead.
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
    public class ShieldEmitter : Emitter, IEmitter
    {
        public double MinOpacity { get { return minOpacity; } set { minOpacity = value; } }
        public double OpacityRange { get { return opacityRange; } set { opacityRange = value; } }

        public ShieldEmitter(IEntity entity, SourceTexture texture = null, BlendState blend = null)
            : base(Engine.ParticleSystem, Renderer.EntityToWorld(entity), texture ?? Resources.GetTexture("particle_shield"), blend ?? BlendState.Additive)
        {
            this.entity = entity;
        }

        private IEntity entity;
        /// <summary>
        /// Every Update adds to this value, and it drives the opacity pulse.
        /// </summary>
        private TimeSpan time;
        private double minOpacity = 0.25, opacityRange = 0.75;
        private bool isAttack;

        public override void Update(TimeSpan elapsed)
        {
            time += elapsed;
            base.Update(elapsed);
        }

        public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
        {
            if (Active)
                base.RenderParticle2D(batch, particle, transformed);
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            if (!Done && particle.Energy < 1)
            {
                // Fades in at 5 per second, so energy goes from 0 to 1 in 0.2 seconds; fading out
                // below runs at 3 per second, taking about 0.33 seconds.
                particle.Energy = Calc.Clamp(particle.Energy + (float)elapsed.TotalSeconds * 5, 0, 1);
            }
            else if (Done)
            {
                particle.Energy = Calc.Clamp(particle.Energy - (float)elapsed.TotalSeconds * 3, 0, 1);
            }

            // The sine term lies in [0, 1], so the pulse factor ranges from minOpacity to
            // minOpacity + opacityRange, which is 0.25 to 1.0 by default, and repeats every pi
            // seconds.
            particle.Color = Color * (float)(minOpacity + (Math.Sin(time.TotalSeconds * 2) * 0.5 + 0.5) * opacityRange) * particle.Energy * Alpha;
            particle.Position = Renderer.EntityToWorld(entity);
            particle.Position.Y += Renderer.EntityWorldHeight(entity) * 0.5f;

            int maximum = entity != null && entity.Sprite != null && entity.Sprite.Portrait != null ? Math.Max(entity.Sprite.Portrait.Width, entity.Sprite.Portrait.Height) : 32;
            // Without a portrait the base size is 32 pixels; for example, a 24x40 portrait on a
            // 64-pixel texture gives 40/64 = 0.625, which is scaled to 0.75 below.
            float size = maximum / (float)Texture.Width;

            particle.Size = size * 1.2f;

            if (Done && particle.Energy <= 0)
                particle.Dead = true;
        }

        public override Particle EmitParticle()
        {
            var particle = base.EmitParticle();
            // Starting at zero energy makes each new particle fade in rather than appear at full
            // strength.
            particle.Energy = 0;
            return particle;
        }

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
            entity.AttachEmitter(this);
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
