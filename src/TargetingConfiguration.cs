/*
 * A serialized Y-pinning switch and the Y value to pin to.
 */
using System;

namespace NORDEVEX
{
    [Serializable]
    public class TargetingConfiguration
    {
        public bool enableYPinning;
        public float pinYPosition;
    }
}
