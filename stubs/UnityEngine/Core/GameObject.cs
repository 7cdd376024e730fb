// Stand-in for UnityEngine (Unity engine): GameObject, its component list, activation and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset, dontDestroyOnLoad;
		bool active = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Type.EmptyTypes) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = EngineHost.buildingAsset;
			transform = new Transform();
			transform.gameObject = this;
			this.components.Add(transform);
			if (!isAsset) EngineHost.objects.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get; internal set; }
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is accepted here; Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here; Unity logs an error when the tag is not defined in the Tag
		/// Manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }

		public bool activeSelf => active;
		// Active chain ignoring whether this is a prefab asset (component searches on prefabs still work).
		internal bool ActiveChain => active && (transform.parent == null || transform.parent.gameObject.ActiveChain);
		public bool activeInHierarchy => !isAsset && !destroyed && ActiveChain;

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) ActivationChanged(!was);
		}

		internal void ActivationChanged(bool nowActive)
		{
			foreach (var c in components.ToArray())
			{
				if (nowActive && !activeInHierarchy) return;
				if (c is Behaviour b && !b.destroyed)
				{
					if (nowActive) b.Activate();
					else b.Deactivate(true);
				}
			}
			foreach (var child in transform.children.ToArray())
				if (child.gameObject.active) child.gameObject.ActivationChanged(nowActive);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b && activeInHierarchy) b.Activate();
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		internal Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in components) if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() => Collect<T>(typeof(T), false, false, true).ToArray();

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var all = Collect<T>(typeof(T), true, includeInactive, false);
			return all.Count > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(typeof(T), true, includeInactive, true).ToArray();
		public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(Collect<T>(typeof(T), true, includeInactive, true)); }
		public Component[] GetComponentsInChildren(Type type) => Collect<Component>(type, true, false, true).ToArray();

		// Nearest component of the type on this object or an ancestor (active objects only).
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
				if (t.gameObject.ActiveChain && t.gameObject.GetComponent(typeof(T)) is Component c) return (T)(object)c;
			return default;
		}

		// Components of the given type on this object (and its descendants, depth first); inactive objects skipped unless includeInactive.
		internal List<T> Collect<T>(Type type, bool children, bool includeInactive, bool all)
		{
			var list = new List<T>();
			CollectInto(list, type, children, includeInactive, all);
			return list;
		}
		void CollectInto<T>(List<T> list, Type type, bool children, bool includeInactive, bool all)
		{
			if (!includeInactive && !ActiveChain) return;
			foreach (var c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) { list.Add((T)(object)c); if (!all) return; }
			if (children)
				foreach (var child in transform.children)
				{
					child.gameObject.CollectInto(list, type, true, includeInactive, all);
					if (!all && list.Count > 0) return;
				}
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// SendMessage to this object and all its descendants.
		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			if (!BroadcastTree(methodName) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool BroadcastTree(string methodName)
		{
			bool got = Deliver(methodName, null);
			foreach (var child in transform.children.ToArray()) got |= child.gameObject.BroadcastTree(methodName);
			return got;
		}

		// Calls methodName on every component of this (active) object; true when some component has it.
		bool Deliver(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool got = false;
			foreach (var c in components.ToArray())
			{
				if (c.destroyed) continue;
				var m = Messages.Find(c.GetType(), methodName, value);
				if (m == null) continue;
				got = true;
				Messages.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			return got;
		}

		public static GameObject Find(string name)
		{
			string first = name.TrimStart('/'), rest = null;
			int slash = first.IndexOf('/');
			if (slash >= 0) { rest = first.Substring(slash + 1); first = first.Substring(0, slash); }
			foreach (var go in EngineHost.objects)
			{
				if (go.destroyed || go.name != first || !go.activeInHierarchy) continue;
				if (name.StartsWith("/") && go.transform.parent != null) continue;
				if (rest == null) return go;
				var t = go.transform.Find(rest);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}
}
