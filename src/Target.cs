/*
 * A point plus an optional entity; Null is the origin with Entity.Null, which priority-spot
 * targets also carry.
 */
using Unity.Entities;
using Unity.Mathematics;

namespace NORDEVEX
{
    public struct Target
    {
        public static readonly Target Null = new Target(float3.zero, Entity.Null);

        public float3 position;
        public Entity entity;

        public Target(float3 position, Entity entity)
        {
            this.position = position;
            this.entity = entity;
        }
    }
}
