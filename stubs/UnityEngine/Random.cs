// Stand-in for UnityEngine.Random: a seeded System.Random (seed 0 again on Engine.Reset, so runs repeat).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random(0);

        static Random()
        {
            Engine.onReset.Add(() => InitState(0));
        }

        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        // A float in [0, 1].
        public static float value
        {
            get { return (float)s_Random.Next(0, 16777217) / 16777216f; }
        }

        // Inclusive of both ends, as in Unity.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // The upper end is excluded; returns min when max <= min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }
    }
}
