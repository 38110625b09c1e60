// Stand-in for Unity Physics (Unity.Physics): only what this project calls.
namespace Unity.Physics
{
    public struct CollisionFilter
    {
        public uint BelongsTo;
        public uint CollidesWith;
        public int GroupIndex;

        /// <summary>Same positive group always collides, same negative group never; else each must accept the other's layers.</summary>
        public static bool IsCollisionEnabled(CollisionFilter filterA, CollisionFilter filterB)
        {
            if (filterA.GroupIndex > 0 && filterA.GroupIndex == filterB.GroupIndex) return true;
            if (filterA.GroupIndex < 0 && filterA.GroupIndex == filterB.GroupIndex) return false;
            return (filterA.BelongsTo & filterB.CollidesWith) != 0 && (filterB.BelongsTo & filterA.CollidesWith) != 0;
        }
    }
}
