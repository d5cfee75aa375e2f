/*
 * Shows one particle above an entity: EmitParticle places it above the entity and marks the
 * emitter done, then UpdateParticle eases it up, bounces it back down and fades it out over the
 * given duration. The easings and starting position are set in EmitParticle, so updates depend on
 * that call coming first.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    public class AggroEmitter : Emitter, IEmitter
    {
        private QuadraticEase easeIn;
        private BounceEase easeOut;
        private Particle aggroParticle;
        private readonly IEntity entity;
        private Vector3D startingPos;
        private TimeSpan lifeTime;
        private readonly TimeSpan duration;

        public AggroEmitter(IEntity entity, TimeSpan duration, SourceTexture texture = null, bool start = true)
            : base(Engine.ParticleSystem, Vector3.Zero, 
                  texture ?? Resources.GetTexture("particle_aggro"), BlendState.AlphaBlend)
        {
            this.entity = entity;
            this.duration = duration;

            EmitDuration = TimeSpan.FromTicks(1);
            EmitInterval = TimeSpan.FromTicks(1);

            if (start)
                Start();
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            // The clock is kept on the emitter, not the particle; this works because only one
            // particle is ever emitted.
            lifeTime += elapsed;
            // The duration is split into quarters: rise over the first, bounce down over the next
            // two, fade over the last. For example, with 2s the quarter is 0.5s, so at 1.75s
            // animPc is 3.5 and the fade factor is 0.5.
            double animPc = lifeTime.Divide(duration.Divide(4d));
            if (animPc <= 1)
                particle.Position.Y = startingPos.Y + easeIn.Ease(Calc.Clamp(animPc)) * 0.66;
            else
                particle.Position.Y = startingPos.Y + 0.66 - (easeOut.Ease(Calc.Clamp((animPc - 1) / 2)) * 0.66);

            //Fade out
            double fadeOutTimer = animPc - 3;
            if (fadeOutTimer > 0)
                particle.Color = Color.White * (1f - (float)Calc.Clamp(fadeOutTimer));

            // Alpha reaches zero once the fade factor does, and only then is the particle removed.
            if (particle.Color.A == 0)
                particle.Dead = true;
        }

        public override Particle EmitParticle()
        {
            // Returning null after the first emit keeps the effect to a single particle.
            if (aggroParticle != null)
                return null;

            easeIn = new QuadraticEase(EaseMode.FadeIn);
            easeOut = new BounceEase(1, 2.5, EaseMode.FadeIn);

            //We only have one particle, so we don't need height offsets
            aggroParticle = base.EmitParticle();
            // Lifts the particle by the entity height plus its portrait height, divided by 32.
            aggroParticle.Position.Y += (this.entity.Height + (this.entity.Sprite?.Portrait.Height ?? 0)) / 32f;
            aggroParticle.CanOverflow = false;
            startingPos = aggroParticle.Position;
            
            Done = true;
            return aggroParticle;
        }

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
        }

        public bool AlwaysVisible { get; set; }

        public bool IsAttackEmitter { get; set; }

        Vector3D IEmitter.Position
        {
            get { return this.Position; }
            set { this.Position = value; }
        }
    }
}
