// Stand-in for Unity Physics (Unity.Physics.Systems): only what this project calls.
using System.Collections.Generic;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace Unity.Physics.Systems
{
    /// <summary>Rebuilds the physics world from every enabled entity with a collider, translation and rotation.</summary>
    public class BuildPhysicsWorld : SystemBase
    {
        EntityQuery m_BodyQuery;

        public PhysicsWorld PhysicsWorld { get; private set; }

        protected override void OnCreate()
        {
            m_BodyQuery = GetEntityQuery(ComponentType.ReadOnly<PhysicsCollider>(), ComponentType.ReadOnly<Translation>(),
                ComponentType.ReadOnly<Rotation>());
            PhysicsWorld = new PhysicsWorld { CollisionWorld = new CollisionWorld(new NativeArray<RigidBody>(0, Allocator.Persistent)) };
        }

        protected override void OnUpdate()
        {
            var bodies = new List<RigidBody>();
            var entities = m_BodyQuery.ToEntityArray(Allocator.Temp);
            foreach (var entity in entities)
            {
                var collider = EntityManager.GetComponentData<PhysicsCollider>(entity);
                if (!collider.IsValid) continue;
                bodies.Add(new RigidBody
                {
                    Collider = collider.Value,
                    WorldFromBody = new RigidTransform(EntityManager.GetComponentData<Rotation>(entity).Value,
                        EntityManager.GetComponentData<Translation>(entity).Value),
                    Entity = entity
                });
            }
            entities.Dispose();
            PhysicsWorld.Bodies.Dispose();
            // Bodies stay in query order and no motion data is built, whereas Unity's world puts
            // dynamic bodies, those with PhysicsVelocity, ahead of static ones and simulates them.
            PhysicsWorld = new PhysicsWorld { CollisionWorld = new CollisionWorld(new NativeArray<RigidBody>(bodies.ToArray(), Allocator.Persistent)) };
        }
    }
}
