/*
 * Sample measures the whole polyline, scales the clamped t by that length and walks the segments
 * until the remainder falls inside one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>A polyline sampled by the fraction of its length.</summary>
    [Serializable]
    public class VectorStream3
    {
        public List<Vector3> points = new List<Vector3>();

        public Vector3 Sample(float t)
        {
            if (points.Count == 0)
            {
                return Vector3.zero;
            }
            var total = 0f;
            for (int i = 1; i < points.Count; i++)
            {
                total += Vector3.Distance(points[i - 1], points[i]);
            }
            // Example: points (0,0,0), (2,0,0) and (2,0,2) with t of 0.75 give a total of 4 and a
            // remainder of 3, which lands 1 into the second segment, so the result is (2,0,1).
            var remaining = Mathf.Clamp01(t) * total;
            for (int i = 1; i < points.Count; i++)
            {
                var segment = Vector3.Distance(points[i - 1], points[i]);
                // Zero-length segments are skipped, which avoids a division by zero.
                if (remaining <= segment && segment > 0f)
                {
                    return Vector3.Lerp(points[i - 1], points[i], remaining / segment);
                }
                remaining -= segment;
            }
            return points[points.Count - 1];
        }
    }
}
