// Stand-in for Unity Physics (Unity.Physics): only what this project calls.
using System.Runtime.InteropServices;
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Physics
{
    public struct SphereGeometry
    {
        public float3 Center;
        public float Radius;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SphereCollider
    {
        internal ColliderHeader m_Header;
        SphereGeometry m_Geometry;

        public SphereGeometry Geometry
        {
            get => m_Geometry;
            set => m_Geometry = value;
        }

        /// <summary>
        /// Radius goes unchecked here, while Unity's Create throws on a negative or non-finite
        /// radius.
        /// </summary>
        public static BlobAssetReference<Collider> Create(SphereGeometry geometry, CollisionFilter filter) =>
            ColliderHeader.Allocate(new SphereCollider
            {
                m_Header = new ColliderHeader { Type = ColliderType.Sphere, Filter = filter },
                m_Geometry = geometry
            });
    }
}
