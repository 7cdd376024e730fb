/*
 * Tracks the editor's selected node and turns drags into move events. Selection arrives through
 * the static OnSelect or OnSelectMovable delegates. A movable selection arms a move that starts on
 * the next drag, and LateUpdate then raises OnBeginMove, OnMove and OnLeaveMovable while locking
 * MUI scrolling.
 */
using UnityEngine;
using UI;

namespace LevelEditor {
	public class LevelEditorGestureHandler : MonoBehaviour {
		public static LogicEditorNode CurrentNode { get; private set; }
		public static IMovable CurrentMovable { get; set; }

		public static Select OnSelect;
		public static SelectMovable OnSelectMovable;
		public static SelectMovable OnLeaveMovable;
		public static SelectMovable OnBeginMove;
		public static Move OnMove;

		bool willMove;

		private void Awake() {
			// Static delegates outlive scene loads, so they are cleared before this instance adds
			// its handlers.
			Clear();

			OnSelect += e => {
				willMove = false;
				CurrentNode = e;
				ISelectable selectable = e;
				if (selectable != null)
					selectable.OnSelect();
			};

			OnSelectMovable += e => {
				willMove = true;
				CurrentNode = (LogicEditorNode)e;
				e.OnWillMove();
			};
		}

		private void Clear() {
			OnSelect = null;
			OnSelectMovable = null;
			OnMove = null;
			OnLeaveMovable = null;
			OnBeginMove = null;
			CurrentNode = null;
			CurrentMovable = null;
			willMove = false;
		}

		private void LateUpdate() {
			bool fingerUp = MUI_Input.WasNowFingerUp();
			// A tap that is not a drag and lands off any LogicEditorNode clears the selection and
			// releases the scroll lock.
			if (fingerUp && !MUI_Input.WasDragging() && CurrentNode != null) {
				if (MUI_Input.MUIObject == null || MUI_Input.MUIObject.GetComponent<LogicEditorNode>() == null) {
					CurrentNode = null;
					if (MUI_Scroll.Locked)
						MUI_Scroll.Locked = false;
				}
			}

			// The move begins on the first drag after OnSelectMovable set willMove.
			if (willMove && MUI_Input.drag) {
				CurrentMovable = CurrentNode;
				willMove = false;
				if (CurrentMovable != null && OnBeginMove != null)
					OnBeginMove(CurrentMovable);
			}

			if (CurrentMovable == null)
				return;

			if (fingerUp) {
				MUI_Scroll.Locked = false;
				CurrentMovable.OnLeave();
				if (OnLeaveMovable != null)
					OnLeaveMovable(CurrentMovable);
				CurrentMovable = null;
			} else if (MUI_Input.drag) {
				if (!MUI_Scroll.Locked)
					MUI_Scroll.Locked = true;
				if (CurrentMovable != null && OnMove != null)
					OnMove(CurrentMovable, MUI_Input.dragStart);
			}
		}

		/// <summary>
		/// Selection is ignored during a move. Awake must have registered an OnSelect handler
		/// first.
		/// </summary>
		public static void UserSelect(LogicEditorNode entity) {
			if (CurrentMovable != null)
				return;
			OnSelect(entity);
		}


		//Delegates

		public delegate void Select(LogicEditorNode node);
		public delegate void SelectMovable(IMovable entity);
		public delegate void Move(IMovable movable, Vector2 position);

	}
}
