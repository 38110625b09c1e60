// Stand-in for Unity Entities transforms (Unity.Transforms): only what this project calls.
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Transforms
{
    public struct Translation : IComponentData
    {
        public float3 Value;
    }

    public struct Rotation : IComponentData
    {
        public quaternion Value;
    }

    public struct NonUniformScale : IComponentData
    {
        public float3 Value;
    }

    public struct CompositeScale : IComponentData
    {
        public float4x4 Value;
    }
}
