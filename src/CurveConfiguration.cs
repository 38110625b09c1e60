using System;
using UnityEngine;

namespace NORDEVEX
{
    [Serializable]
    public struct CurveConfiguration
    {
        public float handleAdjustmentDistance;
        // random roll (degrees, x to y) of the slash plane
        public Vector2 rotationRandomRange;
        public Vector3 pivotTranslation;
        // curve position used to pull the slash back so it starts at the target
        public float anchorValue;
    }
}
