/*
 * Contract for reading the hero's position, keeping prioritised proximity spots and finding enemy
 * targets around a point.
 */
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace NORDEVEX
{
    public interface IProximityProvider
    {
        float3 HeroPosition { get; }
        void AddProximitySpot(Vector3 position, float radius, int priority, float duration);
        /// <summary>
        /// Follows the Try pattern: false when no spot of that priority is found.
        /// </summary>
        bool TryGetPrioritySpot(int priority, out float3 position);
        // Nearest first; the caller disposes the array.
        NativeArray<Target> NearestTargetsAroundLocation(float3 position, float minRadius, float maxRadius, int count = 5);
    }
}
