// Stand-in for Unity.Mathematics (com.unity.mathematics): only what this project calls.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float2
    {
        public float x;
        public float y;

        public float2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator UnityEngine.Vector2(float2 v) => new UnityEngine.Vector2(v.x, v.y);

        public override string ToString() => $"float2({x}f, {y}f)";
    }
}
