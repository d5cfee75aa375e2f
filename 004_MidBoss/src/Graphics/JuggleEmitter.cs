/*
 * Shows six textured particles spiralling out from a point above an entity, each followed by two
 * fading trail copies. Start registers the emitter and emits all six particles, tagging each with
 * a ParticleInfo. Update then turns elapsed time into a progress ratio, UpdateParticle places and
 * fades each particle from that ratio, and RenderParticle2D draws the three copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class JuggleEmitter : Emitter, IEmitter
    {
        /// <summary>
        /// Time advances only while particles remain, and alpha is time divided by Duration. Alpha
        /// keeps rising past 1, and that overshoot drives the fade-out.
        /// </summary>
        TimeSpan time;
        float alpha;
        EasingFormula rotEase = new ExponentialEase(4);
        EasingFormula opacityEase = new ExponentialEase(6);
        bool isAttack = true;
        /// <summary>
        /// Per-particle state is kept in Particle.Tag. The casts elsewhere expect every particle to
        /// have been tagged by Start.
        /// </summary>
        private class ParticleInfo
        {
            public SourceTexture Texture;
            public float Rotation;
            public Vector2 Offset, OffsetTrail1, OffsetTrail2;
        }

        public TimeSpan Duration { get; set; }

        /// <summary>
        /// The emitter sits at the entity's world position, raised by half the entity's height and
        /// nudged 0.1 on X and Z.
        /// </summary>
        public JuggleEmitter(IEntity entity) : base(Engine.ParticleSystem, Renderer.EntityToWorld(entity) + new Vector3D(0.1, Renderer.EntityWorldHeight(entity) * 0.5, 0.1),
            Resources.GetTexture("particle_juggle0"), BlendState.Additive)
        {
            // Duration shrinks as AttackAnimSpeed grows; at a speed of 1.5 it is 0.75 / 1.5 = 0.5
            // seconds.
            this.Duration = TimeSpan.FromSeconds(0.75 / Engine.AttackAnimSpeed);
        }

        public override void Update(TimeSpan elapsed)
        {
            if (this.Count > 0)
            {
                this.time += elapsed;
                this.alpha = (float)this.time.Divide(this.Duration);
            }
            base.Update(elapsed);
        }

        public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
        {
            ParticleInfo info = ((ParticleInfo)particle.Tag);

            // Texture is set per particle so the base draw uses that particle's own texture.
            this.Texture = info.Texture;

            Vector3 origtran = transformed;
            Color orig = particle.Color;
            transformed = origtran + new Vector3(info.Offset.X, info.Offset.Y, 0);
            base.RenderParticle2D(batch, particle, transformed);

            // The trail copies are drawn at 67% and 33% of the head's colour, and the colour is
            // then restored.
            particle.Color = orig * 0.67f;
            transformed = origtran + new Vector3(info.OffsetTrail1.X, info.OffsetTrail1.Y, 0);
            base.RenderParticle2D(batch, particle, transformed);

            particle.Color = orig * 0.33f;
            transformed = origtran + new Vector3(info.OffsetTrail2.X, info.OffsetTrail2.Y, 0);
            base.RenderParticle2D(batch, particle, transformed);

            particle.Color = orig;
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            ParticleInfo info = ((ParticleInfo)particle.Tag);
            info.Offset = this.GetOffset(particle, this.alpha);
            // The trails sample the path 0.05 and 0.1 of progress behind the head, floored at 0.
            info.OffsetTrail1 = this.GetOffset(particle, Math.Max(0f, this.alpha - 0.05f));
            info.OffsetTrail2 = this.GetOffset(particle, Math.Max(0f, this.alpha - 0.1f));

            // Fading starts only once progress passes 1: at alpha 1.25, fade is 0.5 and energy is
            // 0.5; at alpha 1.5 energy reaches 0 and the particle dies.
            float fade = (this.alpha - 1).Clamp(0f, 1f) / 0.5f;
            if (fade > 0) particle.Energy = 1 - fade;

            particle.Color = this.Color * this.Alpha * (this.opacityEase.EaseF(particle.Energy));
            if (particle.Energy <= 0)
            {
                particle.Dead = true;
            }
        }

        private Vector2 GetOffset(Particle particle, float alpha)
        {
            ParticleInfo info = ((ParticleInfo)particle.Tag);
            float a = alpha.Clamp(0f, 1f);
            // The angle starts at the particle's own rotation and eases through two full turns
            // over the progress.
            float c = (info.Rotation + this.rotEase.EaseF(a) * MathHelper.TwoPi * 2).Wrap(MathHelper.TwoPi);
            Vector2 v = Vector2Extensions.Rotate(new Vector2(a, 0), c);
            // The radius grows linearly with clamped progress, up to 32 at the end; at a = 0.5 it
            // is 16.
            return v * 32;
        }

        public override Particle EmitParticle()
        {
            Particle p = base.EmitParticle();
            p.Size = 1.5f;
            p.CanOverflow = false;
            return p;
        }

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
            // Shuffling gives each of the six slots a random texture from 0 to 5, with no repeats.
            List<int> order = Enumerable.Range(0, 6).ToList();
            order.Shuffle(this.Random);
            for (int i = 0; i < 6; i++)
            {
                Particle p = this.EmitParticle();
                // Start angles are spaced 60 degrees apart, so the six particles form an even
                // ring.
                p.Tag = new ParticleInfo { Texture = Resources.GetTexture("particle_juggle" + order[i].ToStringInvariant()), Rotation = (i * MathHelper.TwoPi) / 6 };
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

        /// <summary>
        /// The explicit interface member forwards to the emitter's own Position.
        /// </summary>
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
