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
        public float BevelRadius;
        public int SideCount;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CylinderCollider
    {
        internal ColliderHeader m_Header;
        CylinderGeometry m_Geometry;

        public ColliderType Type => m_Header.Type;

        public CollisionFilter Filter
        {
            get => m_Header.Filter;
            set => m_Header.Filter = value;
        }

        public CylinderGeometry Geometry
        {
            get => m_Geometry;
            set
            {
                ColliderHeader.CheckOrientation(value.Orientation);
                m_Geometry = value;
            }
        }

        public static BlobAssetReference<Collider> Create(CylinderGeometry geometry) => Create(geometry, CollisionFilter.Default);

        public static BlobAssetReference<Collider> Create(CylinderGeometry geometry, CollisionFilter filter)
        {
            var collider = new CylinderCollider { m_Header = new ColliderHeader { Type = ColliderType.Cylinder, Filter = filter } };
            collider.Geometry = geometry;
            return ColliderHeader.Allocate(collider);
        }
    }
}
