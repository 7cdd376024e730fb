/*
 * Selecting it arms its LogicEditorNode for moving via the gesture handler.
 */
using UnityEngine;

namespace LevelEditor {
	class LevelEditorDragable : MUI_Movable {
		public override void OnSelect() {
			LevelEditorGestureHandler.OnSelectMovable(GetComponent<LogicEditorNode>());
		}
	}
}
