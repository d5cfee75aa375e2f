using System;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna.Particles
{
    /// <summary>
    /// Stores the information required to render sorted particles.
    /// </summary>
    public struct SortedParticle : IComparable<SortedParticle>
    {
        public Emitter Emitter;
        public Vector3 Transformed;
        public Particle Particle;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SortedParticle"/> class.
        /// </summary>
        public SortedParticle(Emitter emitter, Particle particle, Vector3 transformed)
        {
            // Captured when sorted; a particle that moves afterwards keeps its old place.
            this.Transformed = transformed;
            this.Emitter = emitter;
            this.Particle = particle;
        }

        /// <summary>
        /// Compares the current object with another object of the same type.
        /// </summary>
        /// <returns>
        /// A value the indicates the state of the relative values of the objects.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public int CompareTo(SortedParticle other)
        {
            // Sorts by ascending transformed Z. Equal Z returns 0, and List.Sort is not stable, so
            // ties may swap between frames.
            return this.Transformed.Z > other.Transformed.Z ? 1 : (this.Transformed.Z < other.Transformed.Z ? -1 : 0);
        }
    }
}
