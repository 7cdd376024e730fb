// Stand-in for Unity.Collections (Unity collections package): NativeArray<T> held in a managed array, and Allocator.
using System;

namespace Unity.Collections
{
	public enum Allocator
	{
		Invalid = 0,
		None = 1,
		Temp = 2,
		TempJob = 3,
		Persistent = 4
	}

	public struct NativeArray<T> : IDisposable where T : struct
	{
		T[] m_Buffer;

		public NativeArray(int length, Allocator allocator) { m_Buffer = new T[length]; }

		public NativeArray(T[] array, Allocator allocator) { m_Buffer = (T[])array.Clone(); }

		public T this[int index]
		{
			get => m_Buffer[index];
			set => m_Buffer[index] = value;
		}

		public int Length => m_Buffer?.Length ?? 0;

		public void Dispose() { m_Buffer = null; }
	}
}
