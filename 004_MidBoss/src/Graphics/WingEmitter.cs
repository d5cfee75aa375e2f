/*
 * Shows a pair of wings beside an entity as additive particles, each drawn as a left and right
 * wing sprite with a fading, expanding echo. Start places the emitter at the entity, attaches it
 * and emits the first particle straight away, and later particles also spawn two FeatherEmitter
 * bursts at the wing positions. lifeTime is advanced in Update before the base update, and
 * EmitParticle uses it to tell whether it is emitting the opening particle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
    public class WingEmitter : Emitter, IEmitter
    {
        IEntity entity;
        TimeSpan lifeTime;
        CubicEase ease;
        bool isAttack = true;

        public WingEmitter(IEntity entity, TimeSpan duration, SourceTexture texture = null)
            : base(Engine.ParticleSystem, Vector3.Zero, texture ?? Resources.GetTexture("particle_wing_aether"), BlendState.Additive)
        {
            this.entity = entity;

            // With a duration of 1 s, emission lasts 0.75 s with one particle every 0.5 s, and
            // each particle's energy drains over 0.75 × 1.33 ≈ 1 s.
            EmitDuration = duration.Multiply(0.75);
            EmitInterval = duration.Divide(2);
        }

        public override void Update(TimeSpan elapsed)
        {
            lifeTime += elapsed;

            base.Update(elapsed);
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            particle.Energy = Calc.Clamp(particle.Energy - (float)elapsed.Divide(EmitDuration.Multiply(1.33)), 0, 1);

            if (particle.Energy <= 0)
            {
                particle.Dead = true;
            }
        }

        public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
        {
            // Wings sit 4/5 of the portrait width from the centre, using 48 when there is no
            // portrait, which gives 38 after integer division.
            int width = entity.Sprite != null && entity.Sprite.Portrait != null ? entity.Sprite.Portrait.Width : 48;
            // The echo grows from 1.5 to 3 times the particle size as energy falls, eased out
            // cubically, and is drawn at 60% colour.
            float e = Calc.Lerp(1.5f, 3.0f, ease.EaseF((double)(1 - particle.Energy)));
            // r is a quarter of the drawn texture width and pushes each echo outward so it stays
            // beside its wing.
            float r = ((Texture.Width * particle.Size * 1.5f) - (Texture.Width * particle.Size)) / 2;
            
            batch.Draw(Texture, new Vector2(transformed.X - (int)((width * 4) / 5), transformed.Y), null, particle.Color * particle.Energy, particle.Rotation, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size, SpriteEffects.None, transformed.Z);
            batch.Draw(Texture, new Vector2(transformed.X - (int)((width * 4) / 5) - r, transformed.Y), null, particle.Color * 0.6f * particle.Energy, particle.Rotation, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size * e, SpriteEffects.None, transformed.Z);

            // The right wing is the left one flipped horizontally with its rotation negated.
            batch.Draw(Texture, new Vector2(transformed.X + (int)((width * 4) / 5), transformed.Y), null, particle.Color * particle.Energy, -particle.Rotation, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size, SpriteEffects.FlipHorizontally, transformed.Z);
            batch.Draw(Texture, new Vector2(transformed.X + (int)((width * 4) / 5) + r, transformed.Y), null, particle.Color * 0.6f * particle.Energy, -particle.Rotation, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size * e, SpriteEffects.FlipHorizontally, transformed.Z);
        }

        public override Particle EmitParticle()
        {
            Particle p = base.EmitParticle();

            // Raises the particle to the entity's height in world units.
            p.Position.Y += Renderer.EntityWorldHeight(entity);

            Console.WriteLine(lifeTime);

            // The particle emitted by Start, while lifeTime is still under a quarter of the
            // duration, gets a fixed -π/3 tilt and no feathers.
            if (lifeTime < EmitInterval.Divide(2))
            {
                p.Rotation = (float)Math.PI * (-1 / 3f);
            }
            else
            {
                const int gap = 3;
                int width = entity.Sprite != null && entity.Sprite.Portrait != null ? entity.Sprite.Portrait.Width : 48;
                // gap2 converts 4/5 of the width from pixels to world units through TileHeight and
                // splits it across X and Z by √2, so the two feather bursts sit on opposite
                // diagonals.
                float gap2 = width / (float)Math.Sqrt(2) / Engine.TileHeight * 4 / 5;

                FeatherEmitter fe = new FeatherEmitter(Resources.GetTexture("particle_feather_aether"), gap, BlendState.Additive)
                {
                    Position = new Vector3D(p.Position.X - gap2, p.Position.Y, p.Position.Z + gap2)
                };
                fe.Start();

                fe = new FeatherEmitter(Resources.GetTexture("particle_feather_aether"), gap, BlendState.Additive)
                {
                    Position = new Vector3D(p.Position.X + gap2, p.Position.Y, p.Position.Z - gap2)
                };
                fe.Start();
            }

            return p;
        }

        public void Start()
        {
            // ease has to exist before the first particle is rendered.
            ease = new CubicEase(EaseMode.Out);

            Engine.ParticleSystem.AddScaled(this);
            Position = Renderer.EntityToWorld(entity);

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
