// Stand-in for Unity's Random (UnityEngine): seeded pseudo-random numbers with Unity's ranges.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);

        /// <summary>Float in [0, 1], both ends included.</summary>
        private static float Unit => (float)(rng.Next(0, int.MaxValue) / (double)(int.MaxValue - 1));

        /// <summary>Float between min and max, both included.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * Unit;

        /// <summary>Int in [min, max); min when both are equal; (max, min] when max is below min.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive + (int)(rng.NextDouble() * (maxExclusive - (double)minInclusive));

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI), r = MathF.Sqrt(Unit);
                return new Vector2(MathF.Cos(angle) * r, MathF.Sin(angle) * r);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                while (p.sqrMagnitude > 1f);
                return p;
            }
        }
    }
}
