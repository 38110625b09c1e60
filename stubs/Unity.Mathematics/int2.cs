// Stand-in for Unity.Mathematics (com.unity.mathematics): only what this project calls.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct int2
    {
        public int x;
        public int y;

        public int2(int x, int y) { this.x = x; this.y = y; }

        public override string ToString() => $"int2({x}, {y})";
    }
}
