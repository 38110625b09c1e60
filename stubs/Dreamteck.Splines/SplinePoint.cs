// Stand-in for Dreamteck Splines (Dreamteck.Splines): only what this project calls.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
    [Serializable]
    public struct SplinePoint
    {
        public Vector3 position;
    }
}
