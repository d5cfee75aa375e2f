/*
 * Sprinkles short-lived vomit droplets over VomitEmitter's SplashRect while the stream touches the
 * ground. Each emitted particle gets a random pixel inside that rectangle in its Tag and is drawn
 * at that screen point with its own depth, growing and fading over about 0.2 s. The emitter
 * finishes once the stream is Done and no longer Splashing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework.Xna;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
    public class VomitSplashEmitter : Emitter, IEmitter
    {
        VomitEmitter vomitEmitter;
        bool isAttack = true;

        public VomitSplashEmitter(IEntity target, VomitEmitter vomitEmitter)
            : base(Engine.ParticleSystem, Renderer.EntityToWorld(target), Resources.GetTexture("particle_vomit"), BlendState.AlphaBlend)
        {
            this.vomitEmitter = vomitEmitter;

            // Emits one droplet every 0.015 s.
            EmitInterval = TimeSpan.FromSeconds(0.015);

            Size = 0.8f;
            Alpha = 0.9f;
        }

        public override void Update(TimeSpan elapsed)
        {
            // Done follows the stream, becoming true only after the stream has finished and
            // cleared the ground.
            Done = vomitEmitter.Done && !vomitEmitter.Splashing;

            base.Update(elapsed);
        }

        public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
        {
            base.RenderParticle2D(batch, particle, new Vector3(((Vector2)particle.Tag).X, ((Vector2)particle.Tag).Y, transformed.Z));
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            // Energy drops by 5 per second, so a droplet lasts about 0.2 s while its size grows
            // from 0.1 × Size to Size and its colour fades with energy.
            particle.Energy = Calc.Clamp(particle.Energy - (float)elapsed.TotalSeconds * 5, 0, 1);
            particle.Color = Color * Alpha * particle.Energy;
            particle.Rotation =  Calc.Clamp((float)elapsed.TotalSeconds * 5, 0, Calc.TwoPI);
            particle.Size = Size * Calc.Lerp(0.1f, 1, 1 - particle.Energy);
            
            if (particle.Energy <= 0)
            {
                particle.Dead = true;
            }
        }

        public override Particle EmitParticle()
        {
            Particle p = base.EmitParticle();

            // Droplets emitted before the stream reaches the ground are killed at once and made
            // transparent.
            if (!vomitEmitter.Splashing)
            {
                p.Dead = true;
                p.Color = Color.Transparent;
            }

            Rectangle splashRect = vomitEmitter.SplashRect;

            // Random.Next excludes its upper bound, so the +1 lets positions land on the
            // rectangle's right and bottom edges.
            p.Tag = new Vector2(Random.Next(splashRect.X, splashRect.X + splashRect.Width + 1), Random.Next(splashRect.Y, splashRect.Y + splashRect.Height + 1));
            p.Energy = 1;
            p.Size = Size * 0.1f;
            p.Position += new Vector3D(0.1, 0, 0.1);
            p.Rotation = (float)Random.NextDouble() * Calc.TwoPI;

            return p;
        }

        public void Start()
        {
            // Only registers the emitter; unlike VomitEmitter.Start, it emits no particle here.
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
