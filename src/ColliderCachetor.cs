using System.Collections.Generic;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Physics;
using Collider = Unity.Physics.Collider;

namespace NORDEVEX
{
    /// <summary>Gives entities a cylinder collider of a radius, creating one collider per radius.</summary>
    public class ColliderCachetor
    {
        private readonly Dictionary<float, BlobAssetReference<Collider>> _colliders = new Dictionary<float, BlobAssetReference<Collider>>();

        /// <summary>The entity's own cylinder (or an upright one of height 1) with the new radius.</summary>
        public unsafe void UpdateCylinderCollider(EntityManager entityManager, Entity entity, float radius)
        {
            if (!_colliders.TryGetValue(radius, out var collider))
            {
                var current = entityManager.GetComponentData<PhysicsCollider>(entity);
                var geometry = current.Value.Value.Type == ColliderType.Cylinder
                    ? ((CylinderCollider*)current.ColliderPtr)->Geometry
                    : new CylinderGeometry { Orientation = quaternion.AxisAngle(new float3(1f, 0f, 0f), math.PI * 0.5f), Height = 1f };
                geometry.Radius = radius;
                collider = CylinderCollider.Create(geometry, current.Value.Value.Filter);
                _colliders.Add(radius, collider);
            }
            entityManager.SetComponentData(entity, new PhysicsCollider { Value = collider });
        }
    }
}
