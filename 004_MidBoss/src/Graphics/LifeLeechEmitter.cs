/*
 * Particle emitter that sends a stream of blood orbs from an attacked entity to the entity
 * draining it. Each frame, Update re-reads both entities' display positions so the stream follows
 * them, then runs the base update. UpdateParticle places each particle by easing between the two
 * endpoints over a 0.33-second life, and swells then shrinks it. Start creates the easing formulas
 * and must run before any particle update, so a caller passing start false has to call it.
 */
namespace MidBoss.Graphics
{
    using Combat;
    using Entities;
    using Galsavel.Framework;
    using Galsavel.Framework.Easing;
    using Galsavel.Framework.Xna;
    using Galsavel.Framework.Xna.Particles;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;

    public class LifeLeechEmitter : Emitter, IEmitter
    {
        IAttackable fromEnt;

        IEntity toEnt;

        EasingFormula easeIn, easeOut, easePos;

        Vector3D toPos;

        static readonly TimeSpan particleDuration = TimeSpan.FromSeconds(0.33);

        bool isAttack = true;

        public LifeLeechEmitter(IEntity source, IAttackable target, TimeSpan duration, bool start = true) : base(Engine.ParticleSystem, Vector3.Zero, Resources.GetTexture("particle_bloodorb"), BlendState.AlphaBlend)
        {
            // The ends are swapped here: particles leave the target and travel to the source.
            fromEnt = target;
            toEnt = source;
            EmitDuration = duration;
            EmitInterval = TimeSpan.FromSeconds(0.033);

            if (start)
                Start();
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            particle.Energy = Calc.Clamp((float)(particle.Energy - elapsed.Divide(particleDuration)), 0, 1);
            particle.Position = Vector3D.Lerp(Position, toPos, easePos.EaseF(1 - particle.Energy));
            // Energy falls from 1 to 0. Above 0.5, size is 1 - easeOut of (Energy-0.5)/0.5; at or
            // below 0.5 it is easeIn of Energy/0.5. So the particle grows to mid-life and then
            // shrinks; at Energy 0.75, p is 0.5.
            var p = particle.Energy <= 0.5f ? particle.Energy / 0.5f : (particle.Energy - 0.5f) / 0.5f;

            if (particle.Energy <= 0.5f)
            {
                particle.Size = easeIn.EaseF(p);
            }
            else
            {
                particle.Size = 1 - easeOut.EaseF(p);
            }
            // Tag is the per-particle random value from EmitParticle; it sets the lift and an
            // opposite X/Z skew, both scaled by Size so they shrink toward the ends of the life.
            particle.Position.Y += (0.25f + 0.66f * ((float)particle.Tag)) * particle.Size;
            var a = (((float)particle.Tag - 0.5f) / 3) * particle.Size;
            particle.Position.X += a;
            particle.Position.Z -= a;
            if (particle.Energy <= 0)
                particle.Dead = true;
        }

        public override void Update(TimeSpan elapsed)
        {
            Position = Renderer.PositionToWorld(fromEnt.DisplayPosition, fromEnt.Height);
            // The cast requires the target to also be an IEntity.
            Position = new Vector3D(Position.X, Position.Y + Renderer.EntityWorldHeight((IEntity)fromEnt) * 0.7f, Position.Z);
            toPos = Renderer.PositionToWorld(toEnt.DisplayPosition, toEnt.Height);
            toPos = new Vector3D(toPos.X + 0.01f, toPos.Y + Renderer.EntityWorldHeight(toEnt) * 0.7f, toPos.Z + 0.01f);
            base.Update(elapsed);
        }

        public override Particle EmitParticle()
        {
            var p = base.EmitParticle();
            p.Size = 0.5f;
            p.Tag = (float)Random.NextDouble();
            return p;
        }

        public void Start()
        {
            easeIn = new SineEase(EaseMode.In);
            easeOut = new SineEase(EaseMode.Out);
            easePos = new SineEase(EaseMode.In);
            Engine.ParticleSystem.AddScaled(this);
        }

        public bool AlwaysVisible { get; set; }

        public bool IsAttackEmitter { get { return isAttack; } set { isAttack = value; } }

        Vector3D IEmitter.Position { get { return Position; } set { Position = value; } }
    }
}
