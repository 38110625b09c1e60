/*
 * Random helpers. Chance rolls, single picks and ring positions use Unity's global Random, while
 * distinct sampling uses a System.Random passed in by the caller.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NORDEVEX
{
    public static class RGUtility
    {
        public static bool Chancef(float chance)
        {
            // Random.value lies in [0, 1], so a chance of 0 never passes and any chance above 1
            // always passes.
            return Random.value < chance;
        }

        public static T[] RandomTake<T>(NativeArray<T> source, int count, System.Random rng) where T : struct
        {
            // Copies the native data into a managed array and then uses the list overload.
            return RandomTake((IList<T>)source.ToArray(), count, rng);
        }

        /// <summary>Up to count distinct elements, in random order.</summary>
        public static T[] RandomTake<T>(IList<T> source, int count, System.Random rng)
        {
            // Works on a copy, so the source stays intact. A count above the source size is
            // clamped, and a negative count throws when the result array is created.
            var left = new List<T>(source);
            var result = new T[Math.Min(count, left.Count)];
            for (int i = 0; i < result.Length; i++)
            {
                var index = rng.Next(left.Count);
                result[i] = left[index];
                left.RemoveAt(index);
            }
            return result;
        }

        public static T Pick<T>(NativeArray<T> source) where T : struct
        {
            // An empty array throws, because Range(0, 0) returns 0 and index 0 is then out of
            // range.
            return source[Random.Range(0, source.Length)];
        }

        /// <summary>A random point on the ground ring between minRadius and maxRadius around center.</summary>
        public static Vector3 RandomPositionNearby(Vector3 center, float maxRadius, float minRadius)
        {
            var angle = Random.Range(0f, 2f * Mathf.PI);
            // Distance is uniform in radius rather than in area, so points are denser toward the
            // inner edge. The parameters take the maximum before the minimum.
            var distance = Random.Range(minRadius, maxRadius);
            return center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * distance;
        }

        /// <summary>Main module duration of the first ParticleSystem on the object or its children, 0 if none.</summary>
        public static float GetMainParticleDuration(this GameObject gameObject)
        {
            var particles = gameObject.GetComponentInChildren<ParticleSystem>();
            return particles ? particles.main.duration : 0f;
        }
    }
}
