using System;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
    /// <summary>
    /// An emitter whose particles leave a spot around its position along a direction,
    /// live for a set time, and fade in and out.
    /// </summary>
    public abstract class DirectionalEmitter : Emitter
    {
        /// <summary>
        /// Creates a directional emitter.
        /// </summary>
        /// <param name="direction">The direction the particles move in.</param>
        /// <param name="speed">The speed (world units per second) the particles start with along the direction.</param>
        /// <param name="lifetime">How long each particle lives.</param>
        /// <param name="fadeIn">How long a new particle takes to fade in.</param>
        /// <param name="fadeOut">How long before its death a particle starts to fade out.</param>
        /// <param name="spread">The radius, across the direction, around the position that particles start in.</param>
        /// <param name="variance">The most that is randomly added to a particle's starting velocity on each axis.</param>
        protected DirectionalEmitter(ParticleSystem manager, Vector3D position, SourceTexture texture, BlendState blend,
            Vector3 direction, float speed, TimeSpan lifetime, TimeSpan fadeIn, TimeSpan fadeOut, float spread, float variance)
            : base(manager, position, texture, blend)
        {
            Direction = direction;
            Speed = speed;
            Lifetime = lifetime;
            FadeIn = fadeIn;
            FadeOut = fadeOut;
            Spread = spread;
            Variance = variance;
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            particle.Energy = Lifetime > TimeSpan.Zero ? Calc.Clamp(particle.Energy - (float)elapsed.Divide(Lifetime), 0, 1) : 0;
            particle.Color = Color * Alpha * GetFade(particle.Energy);

            if (particle.Energy <= 0)
            {
                particle.Dead = true;
            }
        }

        /// <summary>
        /// Gets how visible (0-1) a particle is at the given energy (1 when emitted, 0 when it dies).
        /// </summary>
        protected float GetFade(float energy)
        {
            var age = Lifetime.Multiply(1 - energy);
            var left = Lifetime - age;
            float fade = 1f;

            if (FadeIn > TimeSpan.Zero && age < FadeIn)
            {
                fade = (float)age.Divide(FadeIn);
            }

            if (FadeOut > TimeSpan.Zero && left < FadeOut)
            {
                fade = Math.Min(fade, (float)left.Divide(FadeOut));
            }

            return Calc.Clamp(fade, 0, 1);
        }

        public override Particle EmitParticle()
        {
            var particle = base.EmitParticle();

            if (Spread > 0)
            {
                // A random point in a sphere, flattened onto the plane across the direction.
                var offset = new Vector3(RandomUnit(), RandomUnit(), RandomUnit());

                while (offset.LengthSquared() > 1)
                {
                    offset = new Vector3(RandomUnit(), RandomUnit(), RandomUnit());
                }

                if (Direction != Vector3.Zero)
                {
                    var axis = Vector3.Normalize(Direction);
                    offset -= axis * Vector3.Dot(offset, axis);
                }

                particle.Position += offset * Spread;
                particle.LastPosition = particle.Position;
            }

            particle.Velocity = Direction * Speed + new Vector3(RandomUnit(), RandomUnit(), RandomUnit()) * Variance;
            particle.Rotation = (float)Random.NextDouble() * MathHelper.TwoPi;
            particle.Color = Color * Alpha * GetFade(1);

            return particle;
        }

        public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
        {
            if (AlwaysOnTop)
            {
                // The scene's depth test passes the nearest depth last.
                transformed.Z = -1f;
            }

            base.RenderParticle2D(batch, particle, transformed);
        }

        private float RandomUnit()
        {
            return (float)Random.NextDouble() * 2 - 1;
        }

        /// <summary>The direction the particles move in.</summary>
        public Vector3 Direction { get; set; }

        /// <summary>The starting speed of the particles along the direction.</summary>
        public float Speed { get; set; }

        /// <summary>How long each particle lives.</summary>
        public TimeSpan Lifetime { get; set; }

        /// <summary>How long a new particle takes to fade in.</summary>
        public TimeSpan FadeIn { get; set; }

        /// <summary>How long before its death a particle fades out.</summary>
        public TimeSpan FadeOut { get; set; }

        /// <summary>The radius around the position that particles start in.</summary>
        public float Spread { get; set; }

        /// <summary>The most that is randomly added to a particle's starting velocity on each axis.</summary>
        public float Variance { get; set; }

        /// <summary>Whether the particles are drawn in front of everything else in the scene.</summary>
        public bool AlwaysOnTop { get; set; }
    }
}
