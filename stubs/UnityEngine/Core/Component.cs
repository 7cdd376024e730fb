// Stand-in for UnityEngine (Unity engine): Component and Behaviour (enabled state with OnEnable/OnDisable).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		/// <summary>
		/// Any string is compared here; Unity logs an error when the tag is not defined in the Tag
		/// Manager.
		/// </summary>
		public bool CompareTag(string tag) => gameObject.tag == tag;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(string type) => gameObject.GetComponent(type);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(List<T> results) => gameObject.GetComponentsInChildren(results);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => gameObject.GetComponentsInChildren(includeInactive, results);
		public Component[] GetComponentsInChildren(Type type) => gameObject.GetComponentsInChildren(type);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => gameObject.BroadcastMessage(methodName, options);
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		// Life-cycle state: Awake done, Start done, OnEnable delivered (and OnDisable not yet).
		internal bool awoken, started, onEnabled;

		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (gameObject == null || !gameObject.activeInHierarchy) return;
				if (value) Activate(); else Deactivate(false);
			}
		}
		public bool isActiveAndEnabled => isEnabled && gameObject.activeInHierarchy;

		// The object became active in hierarchy (or the component was added/enabled): Awake once, then OnEnable.
		internal void Activate()
		{
			var msgs = Messages.Of(GetType());
			if (!awoken)
			{
				awoken = true;
				if (msgs != null) Messages.Call(this, msgs.Awake);
			}
			if (isEnabled && !onEnabled && !destroyed && gameObject.activeInHierarchy)
			{
				onEnabled = true;
				if (msgs != null) Messages.Call(this, msgs.OnEnable);
			}
		}

		internal void Deactivate(bool objectDeactivated)
		{
			if (objectDeactivated && this is MonoBehaviour mb) mb.StopAllCoroutines();
			if (!onEnabled) return;
			onEnabled = false;
			var msgs = Messages.Of(GetType());
			if (msgs != null) Messages.Call(this, msgs.OnDisable);
		}
	}
}
