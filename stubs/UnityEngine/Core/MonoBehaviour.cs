// Stand-in for UnityEngine (Unity engine): MonoBehaviour (script base with coroutines) and ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			EngineHost.coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this) routine.finished = true;
		}
		public void StopAllCoroutines()
		{
			foreach (var co in EngineHost.coroutines)
				if (co.owner == this) co.finished = true;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var so = (T)Activator.CreateInstance(typeof(T), true);
			// Only Awake is called here, whereas Unity's ScriptableObject.CreateInstance also
			// calls OnEnable on the new instance.
			Messages.Call(so, Messages.Of(typeof(T)).Awake);
			return so;
		}
	}
}
