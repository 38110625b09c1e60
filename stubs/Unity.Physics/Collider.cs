// Stand-in for Unity Physics (Unity.Physics): only what this project calls.
using System;
using System.Runtime.InteropServices;
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Physics
{
    public enum ColliderType : byte
    {
        Sphere = 1,
        Box = 5,
        Cylinder = 6,
    }

    // Every collider struct starts with this header, so a Collider* can be read as any of them.
    [StructLayout(LayoutKind.Sequential)]
    internal struct ColliderHeader
    {
        public ColliderType Type;
        public CollisionFilter Filter;

        internal static unsafe BlobAssetReference<Collider> Allocate<T>(T collider) where T : unmanaged
        {
            var ptr = (T*)NativeMemory.AllocZeroed((nuint)sizeof(T));
            *ptr = collider;
            return BlobAssetReference<Collider>.FromPointer(ptr);
        }

        internal static void CheckOrientation(quaternion orientation)
        {
            if (MathF.Abs(math.dot(orientation.value, orientation.value) - 1f) > 1e-3f)
                throw new ArgumentException("Invalid orientation: the quaternion must be normalized.");
        }
    }

    /// <summary>The common view of every collider; Type tells which collider struct the memory holds.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Collider
    {
        internal ColliderHeader m_Header;

        public ColliderType Type => m_Header.Type;

        public CollisionFilter Filter
        {
            get => m_Header.Filter;
            set => m_Header.Filter = value;
        }
    }
}
