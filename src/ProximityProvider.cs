/*
 * The hero position is read from the hero's transform. Spots are kept in a list with an expiry
 * time and are pruned only when queried, and the most recently added spot of a priority wins. The
 * target search scans every enemy entity in the default world, measures distance after toPinnedY
 * is applied to both points, keeps those inside the radius band and returns the nearest ones.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>Finds enemy entities (EnemyComponent) around a point and keeps timed proximity spots.</summary>
    public class ProximityProvider : IProximityProvider
    {
        private struct Spot
        {
            public float3 position;
            public int priority;
            public float endTime;
        }

        private readonly Hero _hero;
        private readonly List<Spot> _spots = new List<Spot>();

        public ProximityProvider(Hero hero)
        {
            _hero = hero;
        }

        public float3 HeroPosition => _hero.transform.position;

        public void AddProximitySpot(Vector3 position, float radius, int priority, float duration)
        {
            // Expiry is Time.time plus duration: a spot added at 10 s with a duration of 3 s lives
            // until 13 s.
            _spots.Add(new Spot { position = position, priority = priority, endTime = Time.time + duration });
        }

        // The latest live spot of that priority.
        public bool TryGetPrioritySpot(int priority, out float3 position)
        {
            // A spot whose endTime equals the current time still counts.
            _spots.RemoveAll(s => s.endTime < Time.time);
            var index = _spots.FindLastIndex(s => s.priority == priority);
            position = index >= 0 ? _spots[index].position : float3.zero;
            return index >= 0;
        }

        public NativeArray<Target> NearestTargetsAroundLocation(float3 position, float minRadius, float maxRadius, int count = 5)
        {
            var entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
            var enemies = entityManager.CreateEntityQuery(ComponentType.ReadOnly<EnemyComponent>(), ComponentType.ReadOnly<Translation>())
                .ToEntityArray(Allocator.Temp);
            var center = position.toPinnedY();
            var found = new List<(float distance, Target target)>();
            foreach (var enemy in enemies)
            {
                var enemyPosition = entityManager.GetComponentData<Translation>(enemy).Value;
                var distance = math.distance(center, enemyPosition.toPinnedY());
                // Both bounds are inclusive: with min 2 and max 5, enemies at 2 and at 5 qualify,
                // and an inverted band finds none.
                if (distance >= minRadius && distance <= maxRadius)
                {
                    found.Add((distance, new Target(enemyPosition, enemy)));
                }
            }
            enemies.Dispose();
            // OrderBy is stable, so ties keep query order; a count of zero or less gives an empty
            // result.
            var nearest = found.OrderBy(f => f.distance).Take(count).Select(f => f.target).ToArray();
            // The Temp allocation lasts one frame, so the caller must use the array and dispose it
            // within the same frame.
            return new NativeArray<Target>(nearest, Allocator.Temp);
        }
    }
}
