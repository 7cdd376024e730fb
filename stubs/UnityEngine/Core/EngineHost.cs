// Stand-in for UnityEngine (Unity engine): the host side of the engine — object registry, player loop and message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// Host API for tests and the example: reset the world and run frames of the player loop.
	public static class EngineHost
	{
		public const float FrameTime = 1f / 60f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static bool buildingAsset;
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static readonly List<string> sceneQueue = new List<string>();
		static string persistentDataPath;

		public static List<string> SceneLoads { get; } = new List<string>();
		public static bool QuitRequested { get; internal set; }
		public static List<string> OpenedURLs { get; } = new List<string>();
		public static string ResourcesRoot { get; set; } = FindResourcesRoot();
		public static string PersistentDataPath => persistentDataPath ??= Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
			?? Path.Combine(Path.GetTempPath(), "unity-persistent", Application.companyName, Application.productName);
		// Raised by Reset, for stand-ins with state of their own (Input, PlayerPrefs cache ...).
		internal static event Action Resetting;

		public static void SetPersistentDataPath(string path)
		{
			persistentDataPath = path;
			PlayerPrefs.Unload();
		}

		static string SourceDir([System.Runtime.CompilerServices.CallerFilePath] string file = "") => Path.GetDirectoryName(file);

		// UNITY_RESOURCES_ROOT, else the first 001_Assets/Resources above the program or the working folder.
		static string FindResourcesRoot()
		{
			if (Directory.Exists(Environment.GetEnvironmentVariable("UNITY_RESOURCES_ROOT") ?? "")) return Environment.GetEnvironmentVariable("UNITY_RESOURCES_ROOT");
			// the build output may lie outside the tree (--artifacts-path): the source folder of this file is the last start
			foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), SourceDir() })
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					var candidate = Path.Combine(dir.FullName, "001_Assets", "Resources");
					if (Directory.Exists(candidate)) return candidate;
				}
			return Path.Combine(Directory.GetCurrentDirectory(), "001_Assets", "Resources");
		}

		// Destroys every object and resets time, scene records, the quit flag and other stand-in state.
		public static void Reset()
		{
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			sceneQueue.Clear();
			SceneLoads.Clear();
			OpenedURLs.Clear();
			QuitRequested = false;
			SceneManager.activeSceneName = "";
			Time.Reset();
			PlayerPrefs.Unload();
			Debug.ResetLogger();
			InputHost.Reset();
			Resetting?.Invoke();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		static void RunFrame()
		{
			Time.BeginFrame(FrameTime);
			while (Time.NextFixedStep()) Send(Behaviours(), m => m.FixedUpdate);
			var live = Behaviours();
			foreach (var b in live)
				if (b.onEnabled && !b.started && !b.destroyed)
				{
					b.started = true;
					Messages.Call(b, Messages.Of(b.GetType()).Start);
				}
			Send(live, m => m.Update);
			foreach (var co in coroutines.ToArray())
				if (!co.finished && !co.atEndOfFrame && co.Ready) co.Step();
			Send(Behaviours(), m => m.LateUpdate);
			foreach (var co in coroutines.ToArray())
				if (!co.finished && co.atEndOfFrame) co.Step();
			EndOfFrame();
			InputHost.EndFrame();
			Time.EndFrame();
		}

		// Enabled, started-or-not MonoBehaviours of active objects, in object order then DefaultExecutionOrder.
		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (var c in go.components)
						if (c is MonoBehaviour mb && mb.onEnabled) list.Add(mb);
			return list.OrderBy(b => Messages.Of(b.GetType()).Order).ToList();
		}

		static void Send(List<MonoBehaviour> list, Func<Messages, MethodInfo> pick)
		{
			foreach (var b in list)
			{
				var m = pick(Messages.Of(b.GetType()));
				if (m != null && b.started && b.onEnabled && !b.destroyed) Messages.Call(b, m);
			}
		}

		static void EndOfFrame()
		{
			foreach (var scene in sceneQueue.ToArray())
			{
				sceneQueue.Remove(scene);
				foreach (var go in objects.ToArray())
					if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
				SceneManager.Activate(scene);
			}
			// Destroy takes effect here, after the WaitForEndOfFrame coroutines have run; Unity
			// destroys objects after the Update loop and before rendering, so ahead of those
			// coroutines.
			foreach (var d in destroyQueue.ToArray())
				if (d.time <= Time.time)
				{
					destroyQueue.Remove(d);
					if (d.obj) DestroyNow(d.obj);
				}
			objects.RemoveAll(go => go.destroyed);
			coroutines.RemoveAll(co => co.finished);
		}

		internal static void QueueSceneLoad(string name)
		{
			SceneLoads.Add(name);
			sceneQueue.Add(name);
		}

		internal static void RequestDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

		internal static void DestroyNow(Object obj)
		{
			switch (obj)
			{
				case GameObject go:
					DestroyTree(go);
					go.transform.parent?.children.Remove(go.transform);
					break;
				case Transform:
					Debug.LogError("Destroying the transform component is not allowed.");
					break;
				case Component c:
					DestroyComponent(c);
					c.gameObject.components.Remove(c);
					break;
				default:
					obj.destroyed = true;
					break;
			}
		}

		static void DestroyTree(GameObject go)
		{
			if (go.destroyed) return;
			foreach (var c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is Behaviour b)
			{
				b.Deactivate(true);
				if (b.awoken) Messages.Call(b, Messages.Of(b.GetType())?.OnDestroy);
			}
			c.destroyed = true;
		}

		internal static List<Object> FindObjects(Type type, bool includeInactive, bool firstOnly)
		{
			var found = new List<Object>();
			foreach (var go in objects)
			{
				if (go.destroyed || !(includeInactive ? !go.isAsset : go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				else foreach (var c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
				if (firstOnly && found.Count > 0) break;
			}
			return found;
		}
	}

	// Per-type cache of the Unity messages a script defines (found by name on any access level, inherited ones included).
	internal sealed class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Messages> byType = new Dictionary<Type, Messages>();
		static readonly Dictionary<(Type, string), MethodInfo[]> byName = new Dictionary<(Type, string), MethodInfo[]>();

		public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy;
		public int Order;

		public static Messages Of(Type t)
		{
			if (!typeof(MonoBehaviour).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t)) return null;
			lock (byType)
			{
				if (byType.TryGetValue(t, out var m)) return m;
				MethodInfo none(string n) => Named(t, n).FirstOrDefault(x => x.GetParameters().Length == 0);
				m = new Messages
				{
					Awake = none("Awake"), Start = none("Start"), Update = none("Update"), LateUpdate = none("LateUpdate"),
					FixedUpdate = none("FixedUpdate"), OnEnable = none("OnEnable"), OnDisable = none("OnDisable"), OnDestroy = none("OnDestroy"),
					Order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0,
				};
				byType[t] = m;
				return m;
			}
		}

		// Methods of that name with at most one parameter, most derived first.
		static MethodInfo[] Named(Type t, string name)
		{
			lock (byName)
			{
				if (byName.TryGetValue((t, name), out var ms)) return ms;
				var list = new List<MethodInfo>();
				for (var k = t; k != null && k != typeof(Object); k = k.BaseType)
					foreach (var mi in k.GetMethods(Flags))
						if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) list.Add(mi);
				return byName[(t, name)] = list.ToArray();
			}
		}

		// The receiver of a SendMessage: one parameter that accepts the value, else none.
		public static MethodInfo Find(Type t, string name, object value)
		{
			MethodInfo noArgs = null;
			foreach (var mi in Named(t, name))
			{
				var ps = mi.GetParameters();
				if (ps.Length == 0) noArgs ??= mi;
				else if (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null
					: ps[0].ParameterType.IsInstanceOfType(value)) return mi;
			}
			return noArgs;
		}

		// Invokes a message; exceptions are logged as Unity does; a returned IEnumerator runs as a coroutine.
		public static void Call(object target, MethodInfo m, object[] args = null)
		{
			if (m == null) return;
			object result;
			try { result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Debug.LogException(e); return; }
			// Here any message that returns an IEnumerator is started as a coroutine, Awake and
			// Update included; Unity refuses coroutines for Awake and Update and runs only some
			// messages, such as Start, that way.
			if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
		}
	}
}
