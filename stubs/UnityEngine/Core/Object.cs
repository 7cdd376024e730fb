// Stand-in for UnityEngine (Unity engine): Object, the base of every engine object (destroyed objects compare equal to null).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// Only None and NotEditable (8, as in Unity) are defined, whereas Unity's HideFlags also has
	/// members such as HideInHierarchy, HideInInspector and DontSave.
	/// </summary>
	[Flags]
	public enum HideFlags { None = 0, NotEditable = 8 }

	public class Object
	{
		static int lastId;
		readonly int instanceId = Interlocked.Increment(ref lastId);
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value ?? ""; }
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() => instanceId;
		public override int GetHashCode() => instanceId;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
		public override string ToString() => IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";

		static bool IsAlive(Object o) => (object)o != null && !o.destroyed;
		public static implicit operator bool(Object o) => IsAlive(o);
		public static bool operator ==(Object a, Object b)
		{
			bool aa = IsAlive(a), ba = IsAlive(b);
			if (!aa || !ba) return aa == ba;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsAlive(obj)) EngineHost.RequestDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (IsAlive(obj)) EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.dontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, null, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		// Objects of the type on active GameObjects (not assets).
		public static T FindObjectOfType<T>() where T : Object
		{
			var found = EngineHost.FindObjects(typeof(T), false, true);
			return found.Count > 0 ? (T)found[0] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.FindObjects(typeof(T), false, false).ConvertAll(o => (T)o).ToArray();
		// As in Unity, the array's element type is the type asked for ("FindObjectsOfType(typeof(T)) as T[]" works).
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = EngineHost.FindObjects(type, false, false);
			if (!typeof(Object).IsAssignableFrom(type)) return found.ToArray();
			var result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}
	}
}
