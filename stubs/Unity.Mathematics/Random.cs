// Stand-in for Unity.Mathematics (com.unity.mathematics): only what this project calls.
using System;

namespace Unity.Mathematics
{
    // Seeded xorshift generator (a value type: copies continue independently).
    [Serializable]
    public struct Random
    {
        public uint state;

        // The seed must be non-zero.
        public Random(uint seed)
        {
            state = 0;
            InitState(seed);
        }

        public void InitState(uint seed = 0x6E624EB7u)
        {
            if (seed == 0) throw new ArgumentException("Seed must be non-zero");
            state = seed;
            NextState();
        }

        uint NextState()
        {
            uint s = state;
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return s;
        }

        public uint NextUInt() => NextState();

        // max exclusive
        public int NextInt(int min, int max) => min + (int)(((ulong)(uint)(max - min) * NextState()) >> 32);

        // [0, 1)
        public float NextFloat() => (NextState() >> 8) * (1f / 16777216f);
        public float NextFloat(float max) => NextFloat() * max;
        public float NextFloat(float min, float max) => min + NextFloat() * (max - min);
        public float2 NextFloat2() => new float2(NextFloat(), NextFloat());
        public float2 NextFloat2(float2 min, float2 max) => min + NextFloat2() * (max - min);
        public float3 NextFloat3() => new float3(NextFloat(), NextFloat(), NextFloat());
        public float3 NextFloat3(float3 min, float3 max) => min + NextFloat3() * (max - min);
    }
}
