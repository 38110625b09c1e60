// Stand-in for Unity.Collections (com.unity.collections): only what this project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    // A view of Length elements of a managed buffer; copies share the buffer like the native container.
    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        T[] m_Buffer;
        int m_Length;

        /// <summary>
        /// Allocator and options are ignored: elements always start zeroed.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            m_Buffer = new T[length];
            m_Length = length;
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            m_Buffer = (T[])array.Clone();
            m_Length = array.Length;
        }

        internal NativeArray(T[] buffer, int length)
        {
            m_Buffer = buffer;
            m_Length = length;
        }

        public int Length => m_Length;
        public bool IsCreated => m_Buffer != null;

        public T this[int index]
        {
            get { Check(index); return m_Buffer[index]; }
            set { Check(index); m_Buffer[index] = value; }
        }

        void Check(int index)
        {
            if ((uint)index >= (uint)m_Length) throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
        }

        /// <summary>
        /// Frees nothing and clears only this copy, so other copies keep working, where Unity frees
        /// the memory for all.
        /// </summary>
        public void Dispose()
        {
            m_Buffer = null;
            m_Length = 0;
        }

        public T[] ToArray()
        {
            var result = new T[m_Length];
            Array.Copy(m_Buffer, result, m_Length);
            return result;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < m_Length; i++) yield return m_Buffer[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
