namespace MidBoss
{
    /// <summary>
    /// Derives the seed of one part of a game (a floor, an entity) from the game's seed,
    /// so that the same game seed always gives the same floors and entities.
    /// </summary>
    public static class SeedGenerator
    {
        public static int GetSeed(int seed, long index)
        {
            // SplitMix64 finaliser over the game seed and the index.
            unchecked
            {
                ulong z = ((ulong)(uint)seed << 32) ^ (ulong)index;
                z += 0x9E3779B97F4A7C15UL;
                z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
                z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
                z ^= z >> 31;
                return (int)(z & 0x7FFFFFFF);
            }
        }
    }
}
