using Unity.Entities;
using Unity.Mathematics;

namespace NORDEVEX
{
    /// <summary>
    /// Plain pair of a position and an entity, with no behaviour.
    /// </summary>
    public struct LiveAimTarget
    {
        public float3 position;
        public Entity entity;
    }
}
