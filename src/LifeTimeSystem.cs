/*
 * Runs a main-thread loop through EntityManager over every entity with the component, subtracting
 * the frame's delta time and either writing the value back or destroying the entity. The entity
 * array uses the Temp allocator and is disposed at the end of the update.
 */
using Unity.Collections;
using Unity.Entities;

namespace NORDEVEX
{
    /// <summary>Counts LifeTimeComponent.lifetime down and destroys the entity when it runs out, unless keepAlive.</summary>
    public partial class LifeTimeSystem : SystemBase
    {
        protected override void OnUpdate()
        {
            var deltaTime = UnityEngine.Time.deltaTime;
            var entities = EntityManager.CreateEntityQuery(typeof(LifeTimeComponent)).ToEntityArray(Allocator.Temp);
            foreach (var entity in entities)
            {
                var life = EntityManager.GetComponentData<LifeTimeComponent>(entity);
                life.lifetime -= deltaTime;
                // A keepAlive entity keeps counting below zero, and it is destroyed on the first
                // update after keepAlive is cleared.
                if (life.lifetime <= 0f && !life.keepAlive)
                {
                    EntityManager.DestroyEntity(entity);
                }
                else
                {
                    EntityManager.SetComponentData(entity, life);
                }
            }
            entities.Dispose();
        }
    }
}
