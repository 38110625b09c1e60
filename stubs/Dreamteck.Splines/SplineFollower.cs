// Stand-in for Dreamteck Splines (Dreamteck.Splines): only what this project calls.
using UnityEngine;

namespace Dreamteck.Splines
{
    /// <summary>Places its own transform at a percent of its spline.</summary>
    public class SplineFollower : MonoBehaviour
    {
        public SplineComputer spline;

        public void SetPercent(double percent, bool checkTriggers = false, bool handleJunctions = false)
        {
            if (spline != null) transform.position = spline.EvaluatePosition(percent);
        }
    }
}
