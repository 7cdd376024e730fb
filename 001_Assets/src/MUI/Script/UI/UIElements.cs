/*
 * On Awake, registers the UIElement of each direct child under its concrete type in a static
 * dictionary, then deactivates its own object. Dictionary.Add throws if two children share a type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UI {
	public class UIElements : MonoBehaviour {
		private static Transform t;
		private static readonly Dictionary<System.Type, UIElement> elements = new Dictionary<System.Type, UIElement>();
		private static bool inited = false;

		private void Awake() {
			t = transform;
			inited = false;
			elements.Clear();
			Init();
			gameObject.SetActive(false);
		}
		
		private static void Init() {
			if (inited)
				return;
			for (int i = 0; i < t.childCount; i++) {
				UIElement e = t.GetChild(i).GetComponent<UIElement>();
				if (e == null)
					continue;
				elements.Add(e.GetType(), e);
			}
			inited = true;
		}
	}
}
