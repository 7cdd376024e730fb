// Stand-in for Unity.Collections.LowLevel.Unsafe (Unity collections package): direct access to a NativeArray's elements.
namespace Unity.Collections.LowLevel.Unsafe
{
	public static class UnsafeUtility
	{
		public static int SizeOf<T>() where T : struct => System.Runtime.CompilerServices.Unsafe.SizeOf<T>();
	}
}
