/*
 * Each frame, every entity with ProjectileComponent and Translation first has its speed raised by
 * speedIncreaseOverTime, then moves along its normalized direction by speed times delta time. The
 * step is added to travelledDistance, and both components are written back before the clean check.
 * Once a projectile with changeCleanDistance reaches its cleanDistance, subscribers receive the
 * item instance id, the position and the direction, and then the entity is destroyed. The work
 * runs on the main thread through EntityManager over a Temp array that is disposed at the end.
 */
using System;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>
    /// Moves projectiles in a straight line at their speed; one with changeCleanDistance that has
    /// travelled its cleanDistance raises OnCleanDistanceEvent and is destroyed.
    /// </summary>
    public partial class ProjectileSystem : SystemBase
    {
        public struct CleanDistanceEventData
        {
            public int itemInstanceID;
            public Vector3 entityPosition;
            public Vector3 projectileDirection;
        }

        public event Action<CleanDistanceEventData> OnCleanDistanceEvent;

        protected override void OnUpdate()
        {
            var deltaTime = UnityEngine.Time.deltaTime;
            var entities = EntityManager.CreateEntityQuery(typeof(ProjectileComponent), typeof(Translation)).ToEntityArray(Allocator.Temp);
            foreach (var entity in entities)
            {
                // Handlers of OnCleanDistanceEvent run in the middle of this loop and could
                // destroy entities that come later in the array, so stale entries are skipped.
                if (!EntityManager.Exists(entity))
                {
                    continue;
                }
                var projectile = EntityManager.GetComponentData<ProjectileComponent>(entity);
                var translation = EntityManager.GetComponentData<Translation>(entity);
                var direction = math.normalizesafe(projectile.direction);
                // Speed grows before the step is taken: speed 10, increase 2 and delta 0.5 give a
                // speed of 11 and a step of 5.5.
                projectile.speed += projectile.speedIncreaseOverTime * deltaTime;
                var step = projectile.speed * deltaTime;
                translation.Value += direction * step;
                projectile.travelledDistance += step;
                EntityManager.SetComponentData(entity, translation);
                EntityManager.SetComponentData(entity, projectile);

                if (projectile.changeCleanDistance && projectile.travelledDistance >= projectile.cleanDistance)
                {
                    var data = new CleanDistanceEventData
                    {
                        itemInstanceID = EntityManager.HasComponent<AttackComponent>(entity)
                            ? EntityManager.GetComponentData<AttackComponent>(entity).itemInstanceID
                            : 0,
                        entityPosition = translation.Value,
                        projectileDirection = direction
                    };
                    OnCleanDistanceEvent?.Invoke(data);
                    EntityManager.DestroyEntity(entity);
                }
            }
            entities.Dispose();
        }
    }
}
