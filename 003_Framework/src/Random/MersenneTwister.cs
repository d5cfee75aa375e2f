/*
 * Seeds a 624-word state from one integer, rebuilds the whole state once all 624 words have been
 * used, and tempers each word as it is read; every override below draws through NextUInt.
 */
using System;

namespace Galsavel.Framework.Random
{
    /// <summary>
    /// A System.Random that draws its numbers from the Mersenne Twister (MT19937), so that a seed gives the
    /// same sequence on every platform.
    /// </summary>
    public class MersenneTwister : System.Random
    {
        private const int N = 624;
        private const int M = 397;
        private const uint MatrixA = 0x9908b0df;
        private const uint UpperMask = 0x80000000;
        private const uint LowerMask = 0x7fffffff;

        private readonly uint[] mt = new uint[N];
        private int mti;
        private readonly uint seed;

        public MersenneTwister() : this((int)DateTime.UtcNow.Ticks)
        {
        }

        public MersenneTwister(int seed)
        {
            this.seed = (uint)seed;
            mt[0] = this.seed;
            // Each word is derived from the one before and its index; the loop leaves mti at N, so
            // the first draw rebuilds the state.
            for (mti = 1; mti < N; mti++)
            {
                mt[mti] = 1812433253u * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
            }
        }

        /// <summary>
        /// Returns the next 32 random bits.
        /// </summary>
        private uint NextUInt()
        {
            uint y;
            // The rebuild is split so indexes wrap: words below N - M mix with the word M ahead,
            // later ones with a word near the front, and the last with words 0 and M - 1.
            if (mti >= N)
            {
                int k;
                for (k = 0; k < N - M; k++)
                {
                    y = (mt[k] & UpperMask) | (mt[k + 1] & LowerMask);
                    mt[k] = mt[k + M] ^ (y >> 1) ^ ((y & 1) * MatrixA);
                }
                for (; k < N - 1; k++)
                {
                    y = (mt[k] & UpperMask) | (mt[k + 1] & LowerMask);
                    mt[k] = mt[k + (M - N)] ^ (y >> 1) ^ ((y & 1) * MatrixA);
                }
                y = (mt[N - 1] & UpperMask) | (mt[0] & LowerMask);
                mt[N - 1] = mt[M - 1] ^ (y >> 1) ^ ((y & 1) * MatrixA);
                mti = 0;
            }

            y = mt[mti++];
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680;
            y ^= (y << 15) & 0xefc60000;
            y ^= y >> 18;
            return y;
        }

        public override int Next()
        {
            int value;
            do
            {
                // Keeps the top 31 bits and redraws on int.MaxValue, since Next must stay below
                // it.
                value = (int)(NextUInt() >> 1);
            }
            while (value == int.MaxValue);
            return value;
        }

        public override int Next(int maxValue)
        {
            if (maxValue < 0)
            {
                throw new ArgumentOutOfRangeException("maxValue");
            }
            // NextDouble is below 1, so the result is from 0 to maxValue - 1; a maxValue of 0
            // gives 0.
            return (int)(NextDouble() * maxValue);
        }

        public override int Next(int minValue, int maxValue)
        {
            if (minValue > maxValue)
            {
                throw new ArgumentOutOfRangeException("minValue");
            }
            // The range is taken in long so that int.MinValue to int.MaxValue does not overflow.
            return (int)((long)(NextDouble() * ((long)maxValue - minValue)) + minValue);
        }

        public override double NextDouble()
        {
            // 32 bits times 2^-32 gives a value in [0, 1) in steps of 2^-32.
            return NextUInt() * (1.0 / 4294967296.0);
        }

        public override void NextBytes(byte[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                // Each byte takes the top eight bits of a fresh draw.
                buffer[i] = (byte)(NextUInt() >> 24);
            }
        }

        protected override double Sample()
        {
            return NextDouble();
        }

        public uint Seed
        {
            get { return seed; }
        }
    }
}
