// Stand-in for Unity Physics (Unity.Physics): only what this project calls.
using Unity.Entities;

namespace Unity.Physics
{
    public struct PhysicsCollider : IComponentData
    {
        public BlobAssetReference<Collider> Value;

        public bool IsValid => Value.IsCreated;

        public unsafe Collider* ColliderPtr => (Collider*)Value.GetUnsafePtr();
    }
}
