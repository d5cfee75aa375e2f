/*
 * Shows a two-particle effect above an entity: the first call to EmitParticle creates one
 * particle, the second creates another and marks the emitter done, and later calls return nothing.
 * Both particles grow and fade by the fraction of duration that has passed. UpdateParticle tells
 * them apart by comparing against the stored array.
 */
namespace MidBoss.Graphics
{
    using System;
    using Entities;
    using Galsavel.Framework;
    using Galsavel.Framework.Easing;
    using Galsavel.Framework.Xna;
    using Galsavel.Framework.Xna.Particles;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class GrinEmitter : Emitter, IEmitter
    {
        Particle[] particles;
        IEntity entity;
        /// <summary>
        /// lifeTime is shared by both particles and grows on every UpdateParticle call, so it
        /// advances once per particle updated.
        /// </summary>
        TimeSpan lifeTime, duration;
        CubicEase ease;
        bool isAttack;

        public GrinEmitter(IEntity entity, TimeSpan duration, SourceTexture texture = null, bool start = true) : base(Engine.ParticleSystem, Vector3.Zero, texture ?? Resources.GetTexture("particle_grin"), BlendState.AlphaBlend, 2)
        {
            this.entity = entity;
            this.duration = duration;
            EmitDuration = TimeSpan.FromTicks(3);
            EmitInterval = TimeSpan.FromTicks(1);

            if (start)
                Start();
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            lifeTime += elapsed;
            var v = (float)lifeTime.Divide(duration);

            // The first particle grows from size 1 to 3 and fades linearly at 1.25 times the rate,
            // so it reaches zero opacity around v = 0.8.
            if (particle == particles[0])
            {
                particle.Size = Calc.Lerp(1, 3, v);
                particle.Color = Color.White * (1 - v * 1.25f);
            }
            else
            {
                particle.Size = Calc.Lerp(1, 2, v);
                // ease is only set in Start, so Start must run before this branch is reached.
                particle.Color = Color.White * (1 - ease.EaseF(v));
            }

            if (particle.Color.A == 0)
                particle.Dead = true;
        }

        public override Particle EmitParticle()
        {
            // Once the second particle exists, emission stops.
            if (particles != null && particles[1] != null)
                return null;

            if (particles == null)
            {
                particles = new Particle[2];
                var p = base.EmitParticle();
                // The offset lifts the particle above the entity; for example, a height of 16 plus
                // a portrait height of 48 gives 64 / 32 = 2 units.
                p.Position.Y += (entity.Height + (entity.Sprite != null ? entity.Sprite.Portrait.Height : 0)) / 32f;
                particles[0] = p;
            }
            else
            {
                var p = base.EmitParticle();
                p.Position.Y += (entity.Height + (entity.Sprite != null ? entity.Sprite.Portrait.Height : 0)) / 32f;
                particles[1] = p;
                Done = true;
            }

            // Returns the particle just created: the second one if it exists, otherwise the first.
            return particles[1] ?? particles[0];
        }

        #region IEmitter

        public void Start()
        {
            ease = new CubicEase(EaseMode.Out);
            Engine.ParticleSystem.AddScaled(this);
        }

        public bool AlwaysVisible { get; set; }

        public bool IsAttackEmitter { get { return isAttack; } set { isAttack = value; } }

        Vector3D IEmitter.Position { get { return Position; } set { Position = value; } }

        #endregion
    }
}
