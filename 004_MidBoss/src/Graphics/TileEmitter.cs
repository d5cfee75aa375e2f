/*
 * A base particle emitter centred on a grid tile. It converts a tile Point to the world position
 * of its centre. Start registers it with the particle system and emits ParticleCount particles at
 * once, marking it Done if EmitInterval is not positive. Each particle gets a random rotation and
 * offset, loses energy at 1.5*EnergySpeed per second, spins at 5*RotationSpeed radians per second,
 * fades with energy, and dies at zero.
 */
using MidBoss.Environments;
using MidBoss.Graphics.Sprites;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
    public class TileEmitter : Emitter, IEmitter
    {
        public int ParticleCount { get; set; }
        public bool AddRandomEnergy { get; set; }

        public TileEmitter(Point position, SourceTexture texture, BlendState blend) 
            : base(Engine.ParticleSystem, Renderer.PositionToWorld(new Vector2(position.X + .5f, position.Y + .5f)), texture, blend)
        {
            ParticleCount = 10;

            EnergySpeed = 1;
            RotationSpeed = 1;
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            // With EnergySpeed 1, a particle starting at energy 1 reaches 0 after about .67
            // seconds; MiasmaEmitter's .5 doubles that to about 1.33.
            particle.Energy = Calc.Clamp(particle.Energy - ((float)elapsed.TotalSeconds * 1.5f * EnergySpeed), 0, 1);
            // The parity of the hash code picks each particle's spin direction. The angle is
            // wrapped into 0..2π.
            particle.Rotation = Calc.Wrap(particle.Rotation + ((particle.GetHashCode() % 2 == 1 ? 1 : -1) * (float)elapsed.TotalSeconds * 5 * RotationSpeed), MathHelper.TwoPi);
            particle.Color = Color * Alpha * particle.Energy;

            if (particle.Energy <= 0)
                particle.Dead = true;
        }

        public float EnergySpeed { get; set; }
        public float RotationSpeed { get; set; }

        public override Particle EmitParticle()
        {
            var p = base.EmitParticle();

            p.Rotation = (float)Random.NextDouble() * MathHelper.TwoPi;
            // Offsets X and Z by up to half a unit either way around the tile centre; Y is left
            // unchanged.
            p.Position.X += Random.NextDouble() - .5;
            p.Position.Z += Random.NextDouble() - .5;

            if (AddRandomEnergy)
                p.Energy += (float)Random.NextDouble() * .25f;

            return p;
        }

        public virtual void Start()
        {
            Engine.ParticleSystem.AddScaled(this);

            for (var i = 0; i < ParticleCount; i++)
                EmitParticle();

            // A non-positive interval makes this a single burst, with no continuous emission.
            if (EmitInterval <= System.TimeSpan.Zero)
                Done = true;
        }


        public bool AlwaysVisible { get; set; }

        private bool isAttack = true;
        public bool IsAttackEmitter { get { return isAttack; } set { isAttack = value; } }

        /// <summary>
        /// The explicit interface property forwards to the base Position, so IEmitter users can
        /// move the emitter.
        /// </summary>
        Vector3D IEmitter.Position
        {
            get
            {
                return Position;
            }
            set
            {
                Position = value;
            }
        }
    }
}
