using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna.Particles
{
    /// <summary>
    /// The basic Particle used in the ParticleSystem.
    /// </summary>
    public class Particle
    {
        /// <summary>
        /// This particle's 3d position.
        /// </summary>
        public Vector3D Position;

        /// <summary>
        /// This particle's position when it was the previous tick.
        /// </summary>
        public Vector3D LastPosition;
        
        /// <summary>
        /// The velocity (in 3D space)
        /// </summary>
        public Vector3 Velocity;

        /// <summary>
        /// This particle's color.
        /// </summary>
        public Color Color;

        /// <summary>
        /// This particle's rotation.
        /// </summary>
        public float Rotation;

        /// <summary>
        /// If true, this particle has been flagged to be killed, and will be removed in
        /// the particle system as soon as possible.
        /// </summary>
        public bool Dead;
        public object Tag;

        public bool CanOverflow = true;

        public float Energy = 1f;
        /// <summary>
        /// Used as the SpriteBatch scale by Emitter.RenderParticle2D, so 1 draws the texture at its
        /// own pixel size.
        /// </summary>
        public float Size = 1f;

        /// <summary>
        /// Initializes a new instance of the <see cref="Particle"/> class.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="velocity">The velocity.</param>
        /// <param name="color">The color.</param>
        /// <param name="energy">The energy.</param>
        /// <param name="size">The size.</param>
        /// <param name="rotation">The rotation.</param>
        public Particle(Vector3D position, Vector3 velocity, Color color, float energy = 1f, float size = 1f, float rotation = 0f)
        {
            this.Position = position;
            this.Color = color;
            // Units per second: Emitter.Update multiplies it by scaled elapsed seconds each tick.
            this.Velocity = velocity;
            this.Energy = energy;
            this.Size = size;
            this.Rotation = rotation;
            // Starting equal to Position means a comparison of the two shows no movement before
            // the first update.
            this.LastPosition = this.Position;
            this.Dead = false;            
            // Emitter.EmitParticle only keeps a particle that is not Dead after the manager
            // callback.
            this.CanOverflow = true;
        }
    }
}
