/*
 * Streams additive fire particles from a random spot over one entity's portrait toward a point on
 * another entity, over a set duration. Start must run before particles update, because it creates
 * the ease that UpdateParticle reads. The constructor runs it unless start is false. Each frame,
 * Update recomputes the destination from the target's current position and tilt before the base
 * update, so particles chase a moving target. EmitParticle places each new particle on the source
 * entity. UpdateParticle drains its energy and uses the lost energy to fade it, shrink it and pull
 * it in.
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
    public class PossessEmitter : Emitter, IEmitter
    {
        public PossessEmitter(IEntity from, IEntity to, TimeSpan duration, SourceTexture texture = null, bool start = true) 
            : base(Engine.ParticleSystem, Vector3D.Zero, texture ?? Resources.GetTexture("particle_fire"), BlendState.Additive)
        {
            fromEnt = from;
            toEnt = to;

            EmitDuration = duration;
            // Emission is spaced 2.5 ms apart, so a one-second duration spans 400 intervals.
            EmitInterval = TimeSpan.FromSeconds(0.0025);

            if (start)
                Start();

            AlwaysVisible = true;
        }

        private IEntity fromEnt, toEnt;
        private static readonly TimeSpan particleDuration = TimeSpan.FromSeconds(0.5);
        private ExponentialEase ease;
        private Vector3D toPos;
        private bool isAttack = true;

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            particle.Rotation += (float)elapsed.TotalSeconds / 2 * MathHelper.Pi;
            // Energy drops by the frame's share of 0.5 s and is clamped to 0..1. A 16 ms frame
            // removes about 0.032.
            particle.Energy = Calc.Clamp((float)(particle.Energy - elapsed.Divide(particleDuration)), 0, 1);

            float amount = ease.EaseF(1 - particle.Energy);
            float go = (1 - amount);

            // Size loses the same fraction of its current value each frame, so it shrinks
            // geometrically rather than to zero.
            particle.Size -= (float)elapsed.Divide(particleDuration) * particle.Size;
            particle.Color = Color.White * go;
            // The pull per frame grows with the cube of the lost energy. At energy 0.5 the
            // particle covers one eighth of the remaining distance that frame.
            particle.Position += (toPos - particle.Position) * Calc.Pow(1 - particle.Energy, 3);
            
            if (particle.Energy <= 0)
                particle.Dead = true;
        }

        public override void Update(TimeSpan elapsed)
        {
            // The aim point is lifted by half of however much the portrait is taller than one
            // tile.
            toPos = Renderer.PositionToWorld(toEnt.DisplayPosition + new Vector2(0.1f), toEnt.Height + Math.Max(0, toEnt.Sprite.Portrait.Height - Engine.TileHeight) / 2);
            float zx = (float)Math.Sqrt(2);
            // The half-height offset is tilted with the target's rotation. The sign is flipped for
            // mirrored sprites so the tilt matches the drawn sprite.
            Vector2 off = Vector2Extensions.Rotate(new Vector2(0, (float)toEnt.Sprite.Portrait.Height / Engine.TileWidth * 0.5f), toEnt.Sprite.Mirrored ? toEnt.Rotation : -toEnt.Rotation);
            toPos.Y += off.Y;
            // The offset's horizontal part is split between +X and -Z, each divided by √2, so it
            // keeps its length along the world's diagonal.
            toPos.X += off.X / zx;
            toPos.Z -= off.X / zx;
            
            base.Update(elapsed);
        }

        public override Particle EmitParticle()
        {
            var particle = base.EmitParticle();

            particle.Position = Renderer.EntityToWorld(fromEnt);
            particle.Size *= (float)ParticleSystem.Random.NextDouble() * 0.66f + 0.125f;

            particle.Rotation = (float)ParticleSystem.Random.NextDouble() * MathHelper.TwoPi;

            float zx = (float)Math.Sqrt(2);
            // X is random within ±0.75 of half the portrait width, and Y within 0 to the full
            // portrait height, both in tile units. The offset is then rotated like the sprite.
            Vector2 offset = Vector2Extensions.Rotate(new Vector2((float)(Random.NextDouble() - 0.5) * 1.5f * (fromEnt != null ? (float)(fromEnt.Sprite.Portrait.Width / 2) / Engine.TileWidth : 0.25f),
                                         (float)Random.NextDouble() * (fromEnt != null ? (float)fromEnt.Sprite.Portrait.Height / Engine.TileWidth : 0.5f)), fromEnt.Sprite.Mirrored ? fromEnt.Rotation : -fromEnt.Rotation);
            particle.Position.Y += offset.Y;
            // The horizontal offset is split between +X and -Z, as in Update.
            particle.Position.X += offset.X / zx;
            particle.Position.Z -= offset.X / zx;

            return particle;
        }

        public void Start()
        {
            ease = new ExponentialEase(2, EaseMode.In);
            Engine.ParticleSystem.AddScaled(this);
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
