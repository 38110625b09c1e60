// Stand-in for Unity.Mathematics (com.unity.mathematics): only what this project calls.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float4x4
    {
        // Columns.
        public float4 c0;
        public float4 c1;
        public float4 c2;
        public float4 c3;

        public float4x4(float4 c0, float4 c1, float4 c2, float4 c3) { this.c0 = c0; this.c1 = c1; this.c2 = c2; this.c3 = c3; }

        public static float4x4 Scale(float s) => Scale(new float3(s));

        public static float4x4 Scale(float3 s) => new float4x4(
            new float4(s.x, 0, 0, 0), new float4(0, s.y, 0, 0), new float4(0, 0, s.z, 0), new float4(0, 0, 0, 1));
    }
}
