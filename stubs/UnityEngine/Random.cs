// Stand-in for the Unity engine (UnityEngine): Random, a seeded generator (int Range excludes max, float Range includes it).
namespace UnityEngine
{
    public static class Random
    {
        // A fixed start seed; code that wants another sets seed (the board reseeds it from the clock).
        const int DefaultSeed = 12345;

        static int s_Seed = DefaultSeed;
        static System.Random s_Rng = new System.Random(DefaultSeed);

        public static int seed
        {
            get { return s_Seed; }
            set
            {
                s_Seed = value;
                s_Rng = new System.Random(value);
            }
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return s_Rng.Next(0, 0x1000001) / (float)0x1000000; }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int in [min, max); min when they are equal; in (max, min] when min is larger.</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
                return (int)s_Rng.NextInt64(min, max);
            if (min > max)
                return (int)(min - s_Rng.NextInt64(0, (long)min - max));
            return min;
        }

        internal static void Reset() { seed = DefaultSeed; }
    }
}
