// Stand-in for Unity.Mathematics (com.unity.mathematics): only what this project calls.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct int2
    {
        public int x;
        public int y;

        public override string ToString() => $"int2({x}, {y})";
    }
}
