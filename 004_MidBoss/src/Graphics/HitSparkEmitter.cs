/*
 * A brief additive spark that emits one particle when Start runs. The particle gets a random
 * starting angle and keeps spinning while it fades. Like HitSlashEmitter, it keeps its own clock
 * in Update. UpdateParticle maps that clock to energy falling from 1 to 0 over Duration, 0.1 s by
 * default. The energy drives the sine-eased opacity. When energy reaches zero, the particle dies
 * and the emitter is marked done.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    public class HitSparkEmitter : Emitter, IEmitter
    {
        TimeSpan duration = TimeSpan.FromSeconds(0.1);
        TimeSpan time;
        EasingFormula ease = new ExponentialEase(5);
        EasingFormula opacityEase = new SineEase();
        bool isAttack = false;

        /// <summary>
        /// Duration is the divisor in the energy formula, so doubling it to 0.2 s halves the fade
        /// rate.
        /// </summary>
        public TimeSpan Duration
        {
            get { return this.duration; }
            set { this.duration = value; }
        }

        public HitSparkEmitter(IEntity target) :
            this(Renderer.EntityToWorld(target) + new Vector3D(0, Renderer.EntityWorldHeight(target) * 0.5, 0))
        { }

        public HitSparkEmitter(Vector3D position) :
            base(Engine.ParticleSystem, position, Resources.GetTexture("particle_hitspark"), BlendState.Additive)
        { }

        public override void Update(TimeSpan elapsed)
        {
            this.time += elapsed;
            base.Update(elapsed);
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            // With the default 0.1 s, energy is 0.5 at 0.05 s and 0 from 0.1 s onward.
            particle.Energy = (1 - (float)this.time.Divide(this.duration)).Clamp(0, 1);
            particle.Color = this.Color * this.Alpha * (this.opacityEase.EaseF(particle.Energy));
            // Size is reassigned on every update from the emitter's Size, so the particle is
            // always drawn at twice whatever the emitter's Size currently is.
            particle.Size = 2f * this.Size;
            // The particle spins at 5 radians per second, about half a radian over the default 0.1
            // s life.
            particle.Rotation += (float)elapsed.TotalSeconds * 5;
            if (particle.Energy <= 0)
            {
                particle.Dead = true;
                this.Done = true;
            }
        }

        public override Particle EmitParticle()
        {
            Particle p = base.EmitParticle();
            p.Position += new Vector3D(0.11f, 0.0, 0.11f);
            // The random starting angle, in [0, 2π), keeps repeated sparks on the same spot from
            // looking identical.
            p.Rotation = (float)this.Random.NextDouble() * MathHelper.TwoPi;
            return p;
        }

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
            this.EmitParticle();
        }

        public bool AlwaysVisible
        {
            get;
            set;
        }

        public bool IsAttackEmitter
        {
            get { return this.isAttack; }
            set { this.isAttack = value; }
        }

        Vector3D IEmitter.Position
        {
            get { return this.Position; }
            set { this.Position = value; }
        }
    }
}
