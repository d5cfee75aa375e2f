using Galsavel.Framework.Random;
using Microsoft.Xna.Framework;
using System;

namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// Class for number generation.
    /// </summary>
    public static class RandomVector
    {
        /// <summary>
        /// Generates a random rotation vector from a pseudo random number generator.
        /// </summary>
        /// <param name="random">The random to use. If not assigned, uses an instance of MersenneTwister.</param>
        /// <returns>Random Vector2.</returns>
        public static Vector2 Vector2(System.Random random = null)
        {
            // Without a supplied generator a new MersenneTwister is built on every call, so pass a
            // shared one when generating many vectors.
            if (random == null)
                random = new MersenneTwister();

            // The angle starts in [0, 2π) and is wrapped into [-π, π]. Cos and sin give a
            // unit-length vector either way.
            var angle = MathHelper.WrapAngle((float)(random.NextDouble() * Math.PI * 2));

            var vec = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));

            return vec;
        }

        /// <summary>
        /// Generates a randon normalized vector3 from a pseudo random number generator.
        /// </summary>
        /// <param name="random">The random to use. If not assigned, uses an instance of MersenneTwister</param>
        /// <returns>Random normalized Vector3.</returns>
        public static Vector3 Vector3(System.Random random = null)
        {
            if (random == null)
                random = new MersenneTwister();

            var vec = Microsoft.Xna.Framework.Vector3.Zero;
            // The all-zero vector is rejected because normalizing zero length would divide by
            // zero. Each component lies in [-0.5, 0.5).
            while (vec == Microsoft.Xna.Framework.Vector3.Zero)
            {
                vec = new Vector3((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f);
            }
            vec.Normalize();
            return vec;
        }

        /// <summary>
        /// A buggy randon normalized vector 3
        /// </summary>
        /// <param name="random">The random to use. If not assigned, uses an instance of MersenneTwister</param>
        /// <returns>Normalized Vector3 with non-negative components.</returns>
        public static Vector3 Vector3Bugged(System.Random random = null)
        {
            if (random == null)
                random = new MersenneTwister();

            var vec = Microsoft.Xna.Framework.Vector3.Zero;
            while (vec == Microsoft.Xna.Framework.Vector3.Zero)
            {
                // Components lie in [0, 1), so after normalizing the vector always points into the
                // positive octant.
                vec = new Vector3((float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble());
            }
            vec.Normalize();
            return vec;
        }
    }
}
