/*
 * On click, passes this object to onClick if set. Otherwise it selects this object's
 * LogicEditorNode through the gesture handler.
 */
using UnityEngine;

namespace LevelEditor {
	[DefaultExecutionOrder(-472)]
	class LevelEditorClickable : MonoBehaviour {

		public Clicked onClick;

		void Click() {
			if (onClick != null)
				onClick(gameObject);
			else
				LevelEditorGestureHandler.UserSelect(GetComponent<LogicEditorNode>());
		}

		public delegate void Clicked(GameObject go);
	}
}
