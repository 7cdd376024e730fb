// Stand-in for UnityEngine (Unity engine): Resources and TextAsset, loading from EngineHost.ResourcesRoot (001_Assets/Resources).
//
// Files (path = relative to the Resources folder, without extension, any letter case; assets are cached per path and type until EngineHost.Reset):
//   <path>.txt | .json | .bytes | .csv | .xml   TextAsset (first that exists), named by the file name.
//   <path>.prefab.json                          GameObject prefab (below); Load<SomeComponent>(path) gives that component of its root.
//   <path>.asset.json                           ScriptableObject: {"type":"TypeName", "fields":{...}} (type optional when the caller asks a type).
//   <path>.mat | .png | .jpg | .tga | .wav | .ogg | .mp3 | .ttf | .otf | .shader | .mesh   optional empty markers, only for untyped Load(path):
//                                               a blank Material, Texture2D, AudioClip, Font, Shader or Mesh named by the last path part.
//   A typed load of any other asset type (Material, Texture, AudioClip, Mesh, Font, Shader ...) with no file gives a blank placeholder of that type.
//
// Prefab JSON: one object per GameObject, every key optional:
//   {"name":"Ship", "active":true, "layer":0, "tag":"Untagged", "static":false,
//    "position":[x,y,z], "rotation":[x,y,z] (Euler degrees) or [x,y,z,w], "scale":[x,y,z],   (local values)
//    "components":[{"type":"TypeName or Full.TypeName", "enabled":true, "fields":{"fieldName": value, ...}}],
//    "children":[ {...}, ... ]}
// Field values: numbers, strings, bools; enums by name ("A, B" for flags) or number; arrays for T[] and List<T>;
//   Vector2/3/4, Quaternion, Color, Color32, Rect as number arrays ([r,g,b] gives alpha 1; a 3-element Quaternion is Euler angles);
//   nested [Serializable] classes/structs as objects; {"ref":"Child/Path"} an object of this prefab ("" = root), giving the GameObject,
//   its Transform or its component of the field's type; {"resource":"path"} another Resources asset of the field's type; null.
// The loaded prefab is an asset: it is not in the scene and its scripts get no Awake until it is instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
		public byte[] bytes => data;
		public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
		public override string ToString() => text;
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
		static readonly (string ext, string type)[] artMarkers =
		{
			(".mat", "Material"), (".png", "Texture2D"), (".jpg", "Texture2D"), (".tga", "Texture2D"), (".wav", "AudioClip"), (".ogg", "AudioClip"),
			(".mp3", "AudioClip"), (".ttf", "Font"), (".otf", "Font"), (".shader", "Shader"), (".mesh", "Mesh"),
		};
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

		static Resources() => EngineHost.Resetting += cache.Clear;

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = path.Replace('\\', '/').Trim('/');
			var key = (path.ToLowerInvariant(), systemTypeInstance);
			if (cache.TryGetValue(key, out var hit) && hit) return hit;
			var result = LoadUncached(path, systemTypeInstance);
			if (result != null) cache[key] = result;
			return result;
		}

		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest { loaded = Load(path, type) };
			request.Finish();
			return request;
		}

		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		// Every asset of that type in the folder and its subfolders, by file path order.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var dir = Path.Combine(EngineHost.ResourcesRoot, path);
			if (!Directory.Exists(dir)) return Array.Empty<Object>();
			var found = new List<Object>();
			foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				var rel = Path.GetRelativePath(EngineHost.ResourcesRoot, file).Replace('\\', '/');
				var asset = AssetPath(rel);
				if (asset == null) continue;
				var o = Load(asset, systemTypeInstance);
				if (o != null && !found.Contains(o)) found.Add(o);
			}
			return found.ToArray();
		}

		// Objects of the type in the scene (inactive included) and in loaded prefabs.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var found = EngineHost.FindObjects(type, true, false);
			foreach (var go in cache.Values.OfType<GameObject>().Distinct())
				found.AddRange(go.Collect<Object>(type, true, true, true));
			return found.ToArray();
		}

		// The load path of a file of a known asset kind ("a/b.prefab.json" -> "a/b"), else null.
		static string AssetPath(string file)
		{
			foreach (var ext in new[] { ".prefab.json", ".asset.json" }.Concat(textExtensions).Concat(artMarkers.Select(m => m.ext)))
				if (file.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) return file.Substring(0, file.Length - ext.Length);
			return null;
		}

		// The file of that asset path and extension; Resources paths are case-insensitive.
		static string FileOf(string path, string ext)
		{
			var f = Path.Combine(EngineHost.ResourcesRoot, path + ext);
			if (File.Exists(f)) return f;
			var dir = EngineHost.ResourcesRoot;
			var parts = (path + ext).Split('/');
			for (int i = 0; i < parts.Length && dir != null; i++)
			{
				if (!Directory.Exists(dir)) return null;
				dir = Directory.EnumerateFileSystemEntries(dir).FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
			}
			return dir != null && File.Exists(dir) ? dir : null;
		}

		static Object LoadUncached(string path, Type type)
		{
			var name = path.Substring(path.LastIndexOf('/') + 1);
			bool any = type == typeof(Object);
			if (any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface)
			{
				var prefab = FileOf(path, ".prefab.json");
				if (prefab != null)
				{
					var go = type == typeof(GameObject) ? PrefabLoader.Build(prefab, path) : (GameObject)Load(path, typeof(GameObject));
					return any || type == typeof(GameObject) ? go : go.GetComponent(type);
				}
				if (!any) return null;
			}
			if (any || type == typeof(TextAsset))
			{
				foreach (var ext in textExtensions)
				{
					var f = FileOf(path, ext);
					if (f != null) return new TextAsset(File.ReadAllBytes(f), name);
				}
				if (!any) return null;
			}
			if (any || typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var asset = FileOf(path, ".asset.json");
				if (asset != null) return PrefabLoader.BuildScriptable(asset, any ? null : type, name);
				if (!any) return null;
			}
			if (any)
			{
				foreach (var (ext, typeName) in artMarkers)
					if (FileOf(path, ext) != null) return Placeholder(FindType(typeName), name);
				return null;
			}
			return Placeholder(type, name);
		}

		static Object Placeholder(Type type, string name)
		{
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		// A type by full or short name across the loaded assemblies (game scripts included).
		internal static Type FindType(string name)
		{
			lock (typesByName)
			{
				if (typesByName.TryGetValue(name, out var t)) return t;
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
					t = types.FirstOrDefault(x => x.FullName == name) ?? types.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x)) ?? t;
					if (t != null && t.FullName == name) break;
				}
				return typesByName[name] = t;
			}
		}
	}

	// Builds prefab GameObject trees and ScriptableObject assets from their JSON description (format: top of this file).
	internal static class PrefabLoader
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static GameObject Build(string file, string path)
		{
			using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			var fieldSets = new List<(Component, JsonElement)>();
			GameObject root;
			var saved = EngineHost.buildingAsset;
			EngineHost.buildingAsset = true;
			try
			{
				root = BuildObject(doc.RootElement, fieldSets, path.Substring(path.LastIndexOf('/') + 1));
				foreach (var (c, fields) in fieldSets) SetFields(c, fields, root, path);
			}
			finally { EngineHost.buildingAsset = saved; }
			return root;
		}

		public static ScriptableObject BuildScriptable(string file, Type type, string name)
		{
			using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			var e = doc.RootElement;
			if (e.TryGetProperty("type", out var t)) type = Resources.FindType(t.GetString()) ?? throw new InvalidDataException(file + ": unknown type " + t.GetString());
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = name;
			if (e.TryGetProperty("fields", out var fields)) SetFields(so, fields, null, file);
			return so;
		}

		static GameObject BuildObject(JsonElement e, List<(Component, JsonElement)> fieldSets, string defaultName)
		{
			var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : defaultName);
			if (e.TryGetProperty("active", out var a) && !a.GetBoolean()) go.SetActive(false);
			if (e.TryGetProperty("layer", out var l)) go.layer = l.GetInt32();
			if (e.TryGetProperty("tag", out var tg)) go.tag = tg.GetString();
			if (e.TryGetProperty("static", out var st)) go.isStatic = st.GetBoolean();
			var t = go.transform;
			if (e.TryGetProperty("position", out var p)) t.localPosition = (Vector3)Convert(p, typeof(Vector3), null, null);
			if (e.TryGetProperty("rotation", out var r)) t.localRotation = (Quaternion)Convert(r, typeof(Quaternion), null, null);
			if (e.TryGetProperty("scale", out var s)) t.localScale = (Vector3)Convert(s, typeof(Vector3), null, null);
			if (e.TryGetProperty("components", out var comps))
				foreach (var ce in comps.EnumerateArray())
				{
					var typeName = ce.GetProperty("type").GetString();
					var type = Resources.FindType(typeName);
					if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new InvalidDataException("Prefab " + go.name + ": unknown component type " + typeName);
					var c = type == typeof(Transform) ? t : go.GetComponent(type) is Component existing && !typeof(MonoBehaviour).IsAssignableFrom(type) ? existing : go.AddComponent(type);
					if (ce.TryGetProperty("enabled", out var en) && c is Behaviour b) b.enabled = en.GetBoolean();
					if (ce.TryGetProperty("fields", out var fields)) fieldSets.Add((c, fields));
				}
			if (e.TryGetProperty("children", out var children))
				foreach (var ch in children.EnumerateArray()) BuildObject(ch, fieldSets, "GameObject").transform.SetParent(t, false);
			return go;
		}

		static void SetFields(object target, JsonElement fields, GameObject root, string where)
		{
			var type = target.GetType();
			foreach (var prop in fields.EnumerateObject())
			{
				FieldInfo f = null;
				for (var k = type; k != null && f == null; k = k.BaseType) f = k.GetField(prop.Name, Flags | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, Convert(prop.Value, f.FieldType, root, where)); continue; }
				var pi = type.GetProperty(prop.Name, Flags);
				if (pi != null && pi.CanWrite) { pi.SetValue(target, Convert(prop.Value, pi.PropertyType, root, where)); continue; }
				Debug.LogError(where + ": " + type.Name + " has no field " + prop.Name);
			}
		}

		static object Convert(JsonElement v, Type t, GameObject root, string where)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			var nullable = Nullable.GetUnderlyingType(t);
			if (nullable != null) t = nullable;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t == typeof(bool)) return v.GetBoolean();
			if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
			if (typeof(Object).IsAssignableFrom(t) || (t.IsInterface && v.ValueKind == JsonValueKind.Object)) return Reference(v, t, root, where);
			if (t.IsArray)
			{
				var et = t.GetElementType();
				var items = v.EnumerateArray().Select(x => Convert(x, et, root, where)).ToArray();
				var arr = Array.CreateInstance(et, items.Length);
				Array.Copy(items, arr, items.Length);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var x in v.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0], root, where));
				return list;
			}
			if (v.ValueKind == JsonValueKind.Array)
			{
				var nums = v.EnumerateArray().Select(x => x.GetDouble()).ToArray();
				if (t == typeof(Quaternion) && nums.Length == 3) return Quaternion.Euler((float)nums[0], (float)nums[1], (float)nums[2]);
				var ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == nums.Length && c.GetParameters().All(p => p.ParameterType.IsPrimitive));
				if (ctor == null) throw new InvalidDataException(where + ": cannot make " + t.Name + " from " + nums.Length + " numbers");
				return ctor.Invoke(ctor.GetParameters().Select((p, i) => System.Convert.ChangeType(nums[i], p.ParameterType)).ToArray());
			}
			var obj = t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
			SetFields(obj, v, root, where);
			return obj;
		}

		static Object Reference(JsonElement v, Type t, GameObject root, string where)
		{
			if (v.TryGetProperty("resource", out var res)) return Resources.Load(res.GetString(), t);
			if (root == null || !v.TryGetProperty("ref", out var r)) throw new InvalidDataException(where + ": bad reference " + v.GetRawText());
			var path = r.GetString();
			var target = path == "" || path == "." ? root.transform : root.transform.Find(path);
			if (target == null) throw new InvalidDataException(where + ": no object " + path);
			if (t.IsAssignableFrom(typeof(GameObject))) return target.gameObject;
			return target.gameObject.GetComponent(t) ?? throw new InvalidDataException(where + ": " + path + " has no " + t.Name);
		}
	}
}
