/*
 * Particle emitter whose particles start at random points around the emitter and are pulled into
 * its Position while growing, spinning and fading. EmitParticle places each particle at a random
 * offset scaled by Distance, and stores that start point with a zero clock in a struct kept in
 * particle.Tag. UpdateParticle advances that clock and derives energy, size, colour and position
 * from the fraction of ParticleDuration elapsed. Start hands the emitter to the particle system
 * through AddScaled, which applies the attack speed because IsAttackEmitter starts out true.
 */
namespace MidBoss.Graphics
{
    using Entities;
    using Galsavel.Framework;
    using Galsavel.Framework.Easing;
    using Galsavel.Framework.Xna;
    using Galsavel.Framework.Xna.Particles;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;

    public class ImplosionEmitter : Emitter, IEmitter
    {
        protected struct ImplosionParticle
        {
            public TimeSpan Time;
            public Vector3D Origin;

            public ImplosionParticle(Vector3D origin)
            {
                Time = TimeSpan.Zero;
                Origin = origin;
            }
        }

        public float Distance { get; set; }
        public EasingFormula OpacityEase { get; set; }
        public EasingFormula PosEase { get; set; }
        public TimeSpan ParticleDuration { get; set; }

        bool isAttack = true;

        public ImplosionEmitter(Vector3D position, SourceTexture texture = null, BlendState state = null) : base(Engine.ParticleSystem, position, texture ?? Resources.GetTexture("particle_smoke"), state ?? BlendState.AlphaBlend)
        {
            EmitDuration = TimeSpan.FromSeconds(1.5);
            EmitInterval = TimeSpan.FromSeconds(0.025);
            Distance = 2;
            OpacityEase = new ExponentialEase(5, EaseMode.Out);
            PosEase = new ExponentialEase(2, EaseMode.In);
            ParticleDuration = TimeSpan.FromSeconds(0.33);
        }

        public ImplosionEmitter(IEntity entity, SourceTexture texture = null, BlendState state = null) : this(Renderer.EntityToWorld(entity), texture, state) { }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            var d = (ImplosionParticle)particle.Tag;
            d.Time += elapsed;
            // ImplosionParticle is a struct, so d is an unboxed copy; without writing it back, the
            // clock would never advance and the particle would never die.
            particle.Tag = d;
            var perc = Calc.Clamp((float)d.Time.Divide(ParticleDuration), 0, 1);
            particle.Energy = 1 - perc;
            // The particle reaches full Size after the first third of its life: at 0.11 of 0.33 s,
            // perc is about 0.33 and perc*3 clamps to 1.
            particle.Size = Calc.Lerp(0, Size, Calc.Clamp(perc * 3, 0, 1));
            particle.Color = Color * (1 - OpacityEase.EaseF(perc));
            particle.Rotation += (float)elapsed.TotalSeconds * 10;
            // Position is recomputed each frame from the stored origin rather than integrated, so
            // at perc 1 it lands exactly on the emitter's current Position.
            particle.Position = Vector3D.Lerp(d.Origin, Position, PosEase.EaseF(perc));
            if (particle.Energy <= 0)
                particle.Dead = true;
        }

        public override Particle EmitParticle()
        {
            var particle = base.EmitParticle();
            var offset = RandomVector.Vector3Bugged(Random);
            particle.Position += offset * Distance;
            particle.Size = 0;
            particle.Tag = new ImplosionParticle(particle.Position);
            particle.Rotation = (float)Random.NextDouble() * (float)Math.PI * 2;
            return particle;
        }

        #region IEmitter

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
        }

        public bool AlwaysVisible { get; set; }

        public bool IsAttackEmitter { get { return isAttack; } set { isAttack = value; } }

        Vector3D IEmitter.Position { get { return Position; } set { Position = value; } }

        #endregion
    }
}
