// Stand-in for Unity.Collections (com.unity.collections): only what this project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    // Copies of the struct share one list, like the native container.
    public struct NativeList<T> : IDisposable, IEnumerable<T> where T : struct
    {
        sealed class Data
        {
            public T[] items;
            public int length;
        }

        Data m_Data;

        public NativeList(Allocator allocator) : this(1, allocator) { }

        public NativeList(int initialCapacity, Allocator allocator)
        {
            m_Data = new Data { items = new T[Math.Max(1, initialCapacity)] };
        }

        public void Add(T value)
        {
            if (m_Data.length == m_Data.items.Length) Array.Resize(ref m_Data.items, m_Data.items.Length * 2);
            m_Data.items[m_Data.length++] = value;
        }

        public void Clear() => m_Data.length = 0;

        public void Dispose() => m_Data = null;

        // A view of the list's current elements (invalid after the list grows).
        public NativeArray<T> AsArray() => new NativeArray<T>(m_Data.items, m_Data.length);

        public IEnumerator<T> GetEnumerator() => AsArray().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
