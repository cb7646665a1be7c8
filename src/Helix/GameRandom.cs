namespace Game
{
    /// <summary>
    /// Seeded generator behind Helix.Random: a 32-bit linear congruential sequence, so the same
    /// seed gives the same numbers on every machine. Ranges are [min, max), as System.Random's.
    /// </summary>
    public class Random
    {
        private uint state;

        public Random(int seed)
        {
            state = (uint)seed;
        }

        private uint NextUInt()
        {
            state = state * 1664525u + 1013904223u;
            return state;
        }

        /// <summary>
        /// The high bits scaled into [0, max); a max of 0 or less gives 0.
        /// </summary>
        public int Next(int max)
        {
            if (max <= 0)
            {
                return 0;
            }
            return (int)(((ulong)NextUInt() * (ulong)max) >> 32);
        }

        public int Next(int min, int max)
        {
            return max <= min ? min : min + Next(max - min);
        }
    }
}
