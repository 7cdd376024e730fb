using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// acquires hidden unity classes and calls hidden unity functions
// cheaper than creating a new list or array each time
public static class NoAllocHelpers
{
  /// <summary>
  /// Caches keyed by element type, so each reflection lookup runs once per T and later calls only
  /// Invoke.
  /// </summary>
  static readonly Dictionary<System.Type, MethodInfo> resizeListMethod = new Dictionary<System.Type, MethodInfo>();
  static readonly Dictionary<System.Type, MethodInfo> extractArrayFromListTMethod = new Dictionary<System.Type, MethodInfo>();

  // extracts a T[] from a List<T>, without copying the data
  public static T[] ExtractArrayFromListT<T>(List<T> list)
  {
    if (!extractArrayFromListTMethod.ContainsKey(typeof(T)))
    {
      // fetch the private method the first time
      System.Type nah = System.Reflection.Assembly.GetAssembly(typeof(Mesh)).GetType("UnityEngine.NoAllocHelpers");
      extractArrayFromListTMethod.Add(typeof(T), nah.GetMethod("ExtractArrayFromListT", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(typeof(T)));
    }
    // The returned array is the list's backing store, so its length can exceed Count, and writes
    // go to the list.
    return (T[])extractArrayFromListTMethod[typeof(T)].Invoke(null, new object[] { list });
  }

  public static void ResizeList<T>(List<T> list, int size)
  {
    if (!resizeListMethod.ContainsKey(typeof(T)))
    {
      // fetch the private method the first time
      System.Type nah = System.Reflection.Assembly.GetAssembly(typeof(Mesh)).GetType("UnityEngine.NoAllocHelpers");
      resizeListMethod.Add(typeof(T), nah.GetMethod("ResizeList", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(typeof(T)));
    }
    resizeListMethod[typeof(T)].Invoke(null, new object[] { list, size });
  }

  /// <summary>
  /// One static field per element type replaces the dictionary lookup for these common mesh data
  /// types.
  /// </summary>
  public static class Generated
  {
    private static MethodInfo resizeListVector3Method;
    private static MethodInfo resizeListVector2Method;
    private static MethodInfo resizeListintMethod;
    private static MethodInfo resizeListColorMethod;

    public static void ResizeList(List<Vector3> list, int size)
    {
      if (resizeListVector3Method == null)
      {
        // fetch the private method the first time
        System.Type nah = System.Reflection.Assembly.GetAssembly(typeof(Mesh)).GetType("UnityEngine.NoAllocHelpers");
        resizeListVector3Method = nah.GetMethod("ResizeList", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(typeof(Vector3));
      }
      resizeListVector3Method.Invoke(null, new object[] { list, size });
    }

    public static void ResizeList(List<Vector2> list, int size)
    {
      if (resizeListVector2Method == null)
      {
        // fetch the private method the first time
        System.Type nah = System.Reflection.Assembly.GetAssembly(typeof(Mesh)).GetType("UnityEngine.NoAllocHelpers");
        resizeListVector2Method = nah.GetMethod("ResizeList", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(typeof(Vector2));
      }
      resizeListVector2Method.Invoke(null, new object[] { list, size });
    }

    public static void ResizeList(List<int> list, int size)
    {
      if (resizeListintMethod == null)
      {
        // fetch the private method the first time
        System.Type nah = System.Reflection.Assembly.GetAssembly(typeof(Mesh)).GetType("UnityEngine.NoAllocHelpers");
        resizeListintMethod = nah.GetMethod("ResizeList", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(typeof(int));
      }
      resizeListintMethod.Invoke(null, new object[] { list, size });
    }

    public static void ResizeList(List<Color> list, int size)
    {
      if (resizeListColorMethod == null)
      {
        // fetch the private method the first time
        System.Type nah = System.Reflection.Assembly.GetAssembly(typeof(Mesh)).GetType("UnityEngine.NoAllocHelpers");
        resizeListColorMethod = nah.GetMethod("ResizeList", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(typeof(Color));
      }
      resizeListColorMethod.Invoke(null, new object[] { list, size });
    }
  }
}
