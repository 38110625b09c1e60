// Stand-in for Unity Physics (Unity.Physics): only what this project calls.
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Physics
{
    public struct RaycastInput
    {
        public float3 Start;
        public float3 End;
        public CollisionFilter Filter;
    }

    /// <summary>
    /// Unity's RaycastHit also carries the hit Entity and SurfaceNormal, which this stub lacks.
    /// </summary>
    public struct RaycastHit
    {
        public float Fraction;
        public float3 Position;
        public int RigidBodyIndex;
    }

    public unsafe struct ColliderDistanceInput
    {
        public Collider* Collider;
        public RigidTransform Transform;
        public float MaxDistance;
    }

    public struct DistanceHit
    {
        public float3 Position;
        public Entity Entity;
    }
}
