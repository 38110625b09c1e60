// Stand-in for Dreamteck Splines (Dreamteck.Splines): only what this project calls.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
    /// <summary>A path through its points (local to its transform), evaluated by percent of its length.</summary>
    public class SplineComputer : MonoBehaviour
    {
        [SerializeField] private SplinePoint[] points = new SplinePoint[0];

        private float[] _lengths;

        public void RebuildImmediate(bool calculateSamples = true, bool forceUpdateAll = false)
        {
            _lengths = new float[points.Length];
            for (int i = 1; i < points.Length; i++)
                _lengths[i] = _lengths[i - 1] + (points[i].position - points[i - 1].position).magnitude;
        }

        public Vector3 EvaluatePosition(double percent)
        {
            if (points.Length == 0) return transform.position;
            if (_lengths == null || _lengths.Length != points.Length) RebuildImmediate();
            // Points are joined by straight segments and percent is a share of their total length
            // (0.5 is halfway by distance), unlike the library's curved spline types.
            float distance = (float)Math.Clamp(percent, 0.0, 1.0) * _lengths[_lengths.Length - 1];
            int i = 1;
            while (i < points.Length - 1 && _lengths[i] < distance) i++;
            Vector3 local = points[0].position;
            if (points.Length > 1)
            {
                float segment = _lengths[i] - _lengths[i - 1];
                float t = segment > 0f ? (distance - _lengths[i - 1]) / segment : 1f;
                local = points[i - 1].position + (points[i].position - points[i - 1].position) * t;
            }
            return transform.TransformPoint(local);
        }
    }
}
