/*
 * A long press arms this object's LogicEditorNode for moving.
 */
using UnityEngine;

namespace LevelEditor {
	class LevelEditorDragableLong : MUI_LongPress_CallFunction {
		public override void LongPress() {
			LevelEditorGestureHandler.OnSelectMovable(GetComponent<LogicEditorNode>());
		}
	}
}
