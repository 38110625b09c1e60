// Stand-in for Unity Physics (Unity.Physics): only what this project calls.
using System.Runtime.InteropServices;
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Physics
{
    /// <summary>A cylinder whose axis is the local Z axis of its orientation.</summary>
    public struct CylinderGeometry
    {
        public float3 Center;
        public quaternion Orientation;
        public float Height;
        public float Radius;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CylinderCollider
    {
        internal ColliderHeader m_Header;
        CylinderGeometry m_Geometry;

        public CylinderGeometry Geometry
        {
            get => m_Geometry;
            set
            {
                ColliderHeader.CheckOrientation(value.Orientation);
                m_Geometry = value;
            }
        }

        public static BlobAssetReference<Collider> Create(CylinderGeometry geometry, CollisionFilter filter)
        {
            var collider = new CylinderCollider { m_Header = new ColliderHeader { Type = ColliderType.Cylinder, Filter = filter } };
            // Height and Radius go unchecked here, unlike Unity's Create, which throws on invalid
            // geometry such as a negative radius.
            collider.Geometry = geometry;
            return ColliderHeader.Allocate(collider);
        }
    }
}
