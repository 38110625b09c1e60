// Stand-in for Unity.Mathematics (com.unity.mathematics): only what this project calls.
#pragma warning disable CS8981
using System;

namespace Unity.Mathematics
{
    public static class math
    {
        public const float PI = 3.14159265358979f;
        public const float TORADIANS = PI / 180f;

        public static float radians(float x) => x * TORADIANS;

        public static float3 up() => new float3(0, 1, 0);
        public static float3 forward() => new float3(0, 0, 1);
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float dot(float4 a, float4 b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static float lengthsq(float3 v) => dot(v, v);
        public static float length(float3 v) => MathF.Sqrt(dot(v, v));
        public static float distancesq(float3 a, float3 b) => lengthsq(b - a);
        public static float distance(float3 a, float3 b) => length(b - a);

        public static float3 normalize(float3 v) => v / length(v);
        public static quaternion normalize(quaternion q) => new quaternion(q.value * (1f / MathF.Sqrt(dot(q.value, q.value))));

        public static float3 normalizesafe(float3 v, float3 defaultvalue = default)
        {
            float len = lengthsq(v);
            return len > 1.175494351e-38f && !float.IsInfinity(len) ? v / MathF.Sqrt(len) : defaultvalue;
        }

        public static float lerp(float a, float b, float t) => a + t * (b - a);
        public static float unlerp(float a, float b, float x) => (x - a) / (b - a);
        public static float remap(float a, float b, float c, float d, float x) => lerp(c, d, unlerp(a, b, x));

        public static float max(float a, float b) => a > b ? a : b;
        public static float3 abs(float3 x) => new float3(MathF.Abs(x.x), MathF.Abs(x.y), MathF.Abs(x.z));
        public static float sqrt(float x) => MathF.Sqrt(x);

        public static bool3 isnan(float3 x) => new bool3(float.IsNaN(x.x), float.IsNaN(x.y), float.IsNaN(x.z));
        public static bool any(bool3 x) => x.x || x.y || x.z;

        public static float3 mul(quaternion q, float3 v)
        {
            var u = q.value.xyz;
            var t = 2f * cross(u, v);
            return v + q.value.w * t + cross(u, t);
        }

        public static quaternion mul(quaternion a, quaternion b)
        {
            float3 av = a.value.xyz, bv = b.value.xyz;
            return new quaternion(new float4(a.value.w * bv + b.value.w * av + cross(av, bv), a.value.w * b.value.w - dot(av, bv)));
        }
    }
}
