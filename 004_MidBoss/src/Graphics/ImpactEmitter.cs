/*
 * A burst of smoke-like particles thrown outward across the X/Z plane. Start registers the
 * emitter, emits count particles at once, and only then creates the exponential ease that
 * UpdateParticle calls. Start must therefore run before any particle is updated. Each particle
 * keeps its launch velocity in Tag. Every update rescales that velocity by the eased energy, so
 * particles slow as they fade while growing and spinning. Spread scales launch speed, and Speed
 * scales launch speed, fade rate and spin together. The entity constructor can take Spread from
 * the entity's size.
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
    public class ImpactEmitter : Emitter, IEmitter
    {
        int count;
        EasingFormula ease;
        float spread;
        /// <summary>
        /// Unlike the hit emitters, this one reports itself as an attack emitter by default.
        /// </summary>
        bool isAttack = true;

        public float Spread
        {
            get { return this.spread; }
            set { this.spread = value; }
        }

        public float Speed { get; set; }

        /// <summary>
        /// A null texture falls back to the smoke texture.
        /// </summary>
        public ImpactEmitter(Vector3D position, SourceTexture texture = null, int count = 40) :
            base(Engine.ParticleSystem, position, texture ?? Resources.GetTexture("particle_smoke"), BlendState.AlphaBlend)
        {
            this.count = count;
            this.spread = 1;
            this.Speed = 1;
        }

        public ImpactEmitter(IEntity entity, SourceTexture texture = null, int count = 40, bool spreadBySize = true) :
            this(Renderer.EntityToWorld(entity), texture, count)
        {
            // Only IMobile entities have a size to read. Other entities, or spreadBySize false,
            // keep the spread of 1 set by the position constructor.
            if (spreadBySize)
            {
                if (entity is IMobile)
                    this.spread = ImpactEmitter.SpreadFromSize(((IMobile)entity).Size);
            }
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            // At Speed 1, energy drops 2.5 per second, and at Speed 2, 5 per second.
            particle.Energy -= (float)(elapsed.TotalSeconds * 2.5 * this.Speed);
            float expand = this.ease.EaseF(particle.Energy);
            // Only X and Z are rebuilt from the launch velocity in Tag. The Y component is left as
            // it is.
            particle.Velocity.X = ((Vector3)particle.Tag).X * expand;
            particle.Velocity.Z = ((Vector3)particle.Tag).Z * expand;
            // Size grows from 0.25x the emitter Size at energy 1 to 0.75x at energy 0.
            particle.Size = (1f + (1 - particle.Energy) * 2) * 0.25f * this.Size;
            // Spin is 10 radians per second times Speed, and Wrap keeps the angle within one turn.
            particle.Rotation = (particle.Rotation + (float)elapsed.TotalSeconds * 10 * this.Speed).Wrap(MathHelper.TwoPi);
            // The emitter colour is scaled by energy clamped to [0, 1], so the particle fades out
            // linearly.
            particle.Color = this.Color * particle.Energy.Clamp(0f, 1f);
            if (particle.Energy <= 0)
            {
                particle.Dead = true;
            }
        }

        public override Particle EmitParticle()
        {
            Particle p = base.EmitParticle();
            // The same random value sets both launch speed and starting angle, so faster particles
            // also start further rotated.
            Vector2 randomVector = RandomVector.Vector2(this.Random);
            float speed = (float)this.Random.NextDouble();
            // The speed draw in [0, 1) becomes a factor from 0.5 to 1. With a draw of 0.5 and
            // Spread and Speed at 1, the direction is scaled by 0.75 × 4.5 = 3.375.
            p.Velocity = (speed * 0.5f + 0.5f) * new Vector3(randomVector.X, 0, randomVector.Y) * 4.5f * this.spread * this.Speed;
            p.Rotation = speed * MathHelper.TwoPi;
            p.Size = this.Size * 0.25f;
            // Tag keeps the launch velocity because UpdateParticle overwrites Velocity on every
            // tick.
            p.Tag = p.Velocity;
            return p;
        }

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
            for (int i = 0; i < this.count; i++)
            {
                this.EmitParticle();
            }
            // The ease is assigned only here, after emission.
            this.ease = new ExponentialEase(3);
        }

        /// <summary>
        /// Any size not listed, or a default value, gives a spread of 1.
        /// </summary>
        public static float SpreadFromSize(EntitySize size)
        {
            switch (size)
            {
                case EntitySize.Tiny:
                    return 0.5f;
                case EntitySize.Small:
                    return 0.7f;
                case EntitySize.Large:
                    return 1.15f;
                case EntitySize.Huge:
                    return 1.3f;
                default:
                    return 1f;
            }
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
            get
            {
                return this.Position;
            }
            set
            {
                this.Position = value;
            }
        }
    }
}
