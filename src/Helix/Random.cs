/*
 * Wraps Game.Random. Each instance is seeded with the shared globalSeed plus its own seed.
 */
using System;

namespace Helix
{
    public class Random
    {
        private Game.Random random;

        public static int globalSeed;

        public Random(int seed)
        {
            // The seed is fixed at construction; globalSeed 100 and seed 5 give 105. Later changes
            // to globalSeed do not reseed existing instances.
            random = new Game.Random(Random.globalSeed + seed);
        }

        public int Next(int min, int max)
        {
            int result = this.random.Next(min, max);
            return result;
        }

        public int Next(int max)
        {
            int result = this.random.Next(max);
            return result;
        }
    }
}
