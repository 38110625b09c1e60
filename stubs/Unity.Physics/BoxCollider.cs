// Stand-in for Unity Physics (Unity.Physics): only what this project calls.
using System.Runtime.InteropServices;
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Physics
{
    public struct BoxGeometry
    {
        public float3 Center;
        public quaternion Orientation;
        public float3 Size;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BoxCollider
    {
        internal ColliderHeader m_Header;
        BoxGeometry m_Geometry;

        public BoxGeometry Geometry
        {
            get => m_Geometry;
            set
            {
                // Only the orientation is checked here, while Unity also rejects a box whose size
                // or center is negative or not finite.
                ColliderHeader.CheckOrientation(value.Orientation);
                m_Geometry = value;
            }
        }

        public static BlobAssetReference<Collider> Create(BoxGeometry geometry, CollisionFilter filter)
        {
            var collider = new BoxCollider { m_Header = new ColliderHeader { Type = ColliderType.Box, Filter = filter } };
            collider.Geometry = geometry;
            return ColliderHeader.Allocate(collider);
        }
    }
}
