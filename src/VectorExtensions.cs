using Unity.Mathematics;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NORDEVEX
{
    public static class VectorExtensions
    {
        public static Vector3 ToPinnedY(this Vector3 vector)
        {
            return new Vector3(vector.x, 0f, vector.z);
        }

        public static float3 toPinnedY(this float3 vector)
        {
            return new float3(vector.x, 0f, vector.z);
        }

        /// <summary>Each axis a random value within plus or minus that axis of the vector.</summary>
        public static Vector3 RandomJitter(this Vector3 range)
        {
            return new Vector3(Random.Range(-range.x, range.x), Random.Range(-range.y, range.y), Random.Range(-range.z, range.z));
        }

        /// <summary>The index-th of count directions spread evenly over arc degrees around direction, turned about Y.</summary>
        public static Vector3 SpreadedDirectionInArc(this Vector3 direction, float arc, int index, int count)
        {
            if (count <= 1)
            {
                return direction;
            }
            var angle = -arc * 0.5f + arc * index / (count - 1);
            return Quaternion.Euler(0f, angle, 0f) * direction;
        }
    }
}
