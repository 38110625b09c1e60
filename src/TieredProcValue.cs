/*
 * Serialized proc settings: chance, duration and value.
 */
using System;

namespace NORDEVEX
{
    [Serializable]
    public class TieredProcValue
    {
        public float chance;
        public float duration;
        public float value;
    }
}
