// Stand-in for UnityEngine (Unity engine): Object.Instantiate — clones a GameObject tree with its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly engine = typeof(Object).Assembly;

		public static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if (srcGo == null)
			{
				var copy = (Object)NewInstance(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			GameObject root;
			var saved = EngineHost.buildingAsset;
			EngineHost.buildingAsset = true;
			try { root = CloneTree(srcGo, map); }
			finally { EngineHost.buildingAsset = saved; }
			foreach (var pair in map)
				if (pair.Key is Component src && src is not Transform) CopyFields(src, pair.Value, map, 0);
			root.name = srcGo.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Value is GameObject go) { go.isAsset = false; EngineHost.objects.Add(go); }

			var t = root.transform;
			var st = srcGo.transform;
			if (position.HasValue)
			{
				t.SetParent(parent, false);
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (parent != null) t.SetParent(parent, false);
			else
			{
				t.position = st.position;
				t.rotation = st.rotation;
			}
			if (root.activeInHierarchy) root.ActivationChanged(true);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, isStatic = src.isStatic };
			if (!src.activeSelf) go.SetActive(false);
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)NewInstance(c.GetType());
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in src.transform.children)
				if (!child.gameObject.destroyed) CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		static object NewInstance(Type t) =>
			t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		// Fields Unity copies: for the engine's own types every field; for scripts the serialized ones
		// (public or [SerializeField], not static, readonly or [NonSerialized]).
		static FieldInfo[] Fields(Type type)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue(type, out var fs)) return fs;
				var list = new List<FieldInfo>();
				for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
					&& t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
					foreach (var f in t.GetFields(Flags))
						if (t.Assembly == engine || (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))))
							list.Add(f);
				return fieldCache[type] = list.ToArray();
			}
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
			bool engineType = src.GetType().Assembly == engine;
			foreach (var f in Fields(src.GetType()))
			{
				if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out var v)) f.SetValue(dst, v);
				else if (engineType) f.SetValue(dst, v is IDictionary d ? Activator.CreateInstance(v.GetType(), d) : v);
			}
		}

		// A serialized copy of a value: Object references remapped into the clone, lists, arrays and [Serializable] classes copied.
		static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = value;
			// A null string, array, list or [Serializable] class field stays null in the clone.
			// Unity's serializer gives an empty string, an empty array or list, or a new default
			// instance instead.
			if (value == null) return typeof(Object).IsAssignableFrom(type) || type == typeof(string) || type.IsArray || IsList(type) || IsSerializableClass(type);
			if (value is Object o) { copy = map.TryGetValue(o, out var m) ? m : o; return true; }
			var vt = value.GetType();
			// A struct is copied as it stands, so any Object references inside a struct field
			// still point at the original's objects. Unity's Instantiate remaps references inside
			// serialized structs to the clone.
			if (vt.IsPrimitive || vt.IsEnum || value is string || vt.IsValueType) return true;
			if (depth >= 10) return false;
			if (value is Array arr)
			{
				var et = vt.GetElementType();
				var a = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					if (!TryCopy(arr.GetValue(i), et, map, depth + 1, out var e)) return false;
					a.SetValue(e, i);
				}
				copy = a;
				return true;
			}
			if (IsList(vt))
			{
				var et = vt.GetGenericArguments()[0];
				var l = (IList)Activator.CreateInstance(vt);
				foreach (var item in (IList)value)
				{
					if (!TryCopy(item, et, map, depth + 1, out var e)) return false;
					l.Add(e);
				}
				copy = l;
				return true;
			}
			if (!IsSerializableClass(vt)) return false;
			copy = NewInstance(vt);
			CopyFields(value, copy, map, depth + 1);
			return true;
		}

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		static bool IsSerializableClass(Type t) => t.IsClass && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
	}
}
