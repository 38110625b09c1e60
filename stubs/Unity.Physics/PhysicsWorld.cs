// Stand-in for Unity Physics (Unity.Physics): only what this project calls.
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Physics
{
    public struct RigidBody
    {
        public BlobAssetReference<Collider> Collider;
        public RigidTransform WorldFromBody;
        public Entity Entity;
    }

    public struct PhysicsWorld
    {
        /// <summary>
        /// Only collision data is held here; Unity's PhysicsWorld also has a DynamicsWorld with
        /// motions and joints.
        /// </summary>
        public CollisionWorld CollisionWorld;

        public NativeArray<RigidBody> Bodies => CollisionWorld.Bodies;
    }

    public struct CollisionWorld
    {
        NativeArray<RigidBody> m_Bodies;

        internal CollisionWorld(NativeArray<RigidBody> bodies) => m_Bodies = bodies;

        public NativeArray<RigidBody> Bodies => m_Bodies;
        public int NumBodies => m_Bodies.IsCreated ? m_Bodies.Length : 0;

        /// <summary>The closest body the segment Start..End enters, among those the filters allow.</summary>
        public unsafe bool CastRay(RaycastInput input, out RaycastHit closestHit)
        {
            closestHit = default;
            bool found = false;
            // Every body is tested in array order here, while Unity's CollisionWorld first narrows
            // the bodies through its bounding volume hierarchy.
            for (int i = 0; i < NumBodies; i++)
            {
                var body = m_Bodies[i];
                var collider = (Collider*)body.Collider.GetUnsafePtr();
                if (collider == null || !CollisionFilter.IsCollisionEnabled(input.Filter, collider->Filter)) continue;
                var shape = ConvexShape.FromCollider(collider, body.WorldFromBody);
                if (!shape.Raycast(input.Start, input.End, out var fraction)) continue;
                if (found && fraction >= closestHit.Fraction) continue;
                found = true;
                closestHit = new RaycastHit
                {
                    Fraction = fraction,
                    Position = input.Start + (input.End - input.Start) * fraction,
                    RigidBodyIndex = i
                };
            }
            return found;
        }

        /// <summary>Every body within MaxDistance of the input collider (MaxDistance 0: the bodies it overlaps).</summary>
        public unsafe bool CalculateDistance(ColliderDistanceInput input, ref NativeList<DistanceHit> allHits)
        {
            var query = ConvexShape.FromCollider(input.Collider, input.Transform);
            bool found = false;
            for (int i = 0; i < NumBodies; i++)
            {
                var body = m_Bodies[i];
                var collider = (Collider*)body.Collider.GetUnsafePtr();
                if (collider == null || !CollisionFilter.IsCollisionEnabled(input.Collider->Filter, collider->Filter)) continue;
                var shape = ConvexShape.FromCollider(collider, body.WorldFromBody);
                if (!ConvexShape.Overlap(query, shape, input.MaxDistance)) continue;
                found = true;
                allHits.Add(new DistanceHit
                {
                    Position = shape.Closest(query.Origin),
                    Entity = body.Entity
                });
            }
            return found;
        }
    }
}
