// Stand-in for the Unity engine's package Unity.Collections.
// NativeArray is a struct holding a reference to a managed array, so copies (such as the copy of
// a job struct that a job runs on) share storage, as the native memory of the real one is shared.
using System;

namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4 }

    public enum NativeArrayOptions { UninitializedMemory = 0, ClearMemory = 1 }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class WriteOnlyAttribute : Attribute { }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] m_Buffer;

        // A managed array is always cleared, which also meets UninitializedMemory.
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            if (allocator <= Allocator.None) throw new ArgumentException("Allocator must be Temp, TempJob or Persistent", nameof(allocator));
            m_Buffer = new T[length];
        }

        public bool IsCreated => m_Buffer != null;

        public int Length => Buffer.Length;

        public T this[int index]
        {
            get => Buffer[index];
            set => Buffer[index] = value;
        }

        public void CopyTo(T[] array)
        {
            if (array == null) throw new ArgumentNullException(nameof(array));
            if (array.Length != Length) throw new ArgumentException("source and destination length must be the same");
            Array.Copy(Buffer, array, array.Length);
        }

        public void Dispose()
        {
            if (m_Buffer == null) throw new ObjectDisposedException("The NativeArray is already disposed or was never created.");
            m_Buffer = null;
        }

        private T[] Buffer => m_Buffer ?? throw new ObjectDisposedException("The NativeArray has been deallocated, it is not allowed to access it");
    }
}
