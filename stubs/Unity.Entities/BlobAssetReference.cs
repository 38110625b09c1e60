// Stand-in for Unity Entities (Unity.Entities): only what this project calls.
using System;

namespace Unity.Entities
{
    /// <summary>A reference to a value kept in unmanaged memory.</summary>
    public unsafe struct BlobAssetReference<T> where T : unmanaged
    {
        internal T* m_Ptr;

        public bool IsCreated => m_Ptr != null;

        public ref T Value
        {
            get
            {
                if (m_Ptr == null) throw new InvalidOperationException("The BlobAssetReference is null.");
                return ref *m_Ptr;
            }
        }

        public void* GetUnsafePtr() => m_Ptr;

        // Stand-in only: takes a block allocated with NativeMemory (colliders build their blobs this way).
        internal static BlobAssetReference<T> FromPointer(void* ptr) => new BlobAssetReference<T> { m_Ptr = (T*)ptr };
    }

    /// <summary>Holds blob assets made during conversion; nothing to free in the stand-in.</summary>
    public class BlobAssetStore : IDisposable
    {
        public void Dispose() { }
    }
}
