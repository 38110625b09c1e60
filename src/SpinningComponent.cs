/*
 * ECS component data for a spin: its angle, axis, speed and whether the axis stays fixed.
 */
using Unity.Entities;
using Unity.Mathematics;

namespace NORDEVEX
{
    public struct SpinningComponent : IComponentData
    {
        public float angle;
        public float3 axis;
        public bool fixedSpinAxis;
        public float speed;
    }
}
