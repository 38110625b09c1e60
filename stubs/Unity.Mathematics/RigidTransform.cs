// Stand-in for Unity.Mathematics: only what this project calls.
namespace Unity.Mathematics
{
    /// <summary>A rotation and a translation (rotate first, then translate).</summary>
    public struct RigidTransform
    {
        public quaternion rot;
        public float3 pos;

        public RigidTransform(quaternion rotation, float3 translation)
        {
            rot = rotation;
            pos = translation;
        }
    }
}
