/*
 * Inspector for an action that removes player cargo. It edits one ware and a non-negative count.
 * Show stores the action and calls Repaint. Picking a ware closes this panel and opens a shared
 * custom list of every ware name, with callbacks that write the choice back and reopen this panel.
 * The count buttons change the amount in steps, never below zero.
 */
using Unity.Mathematics;
using UI;
using UnityEngine;

namespace LevelEditor
{
	internal class LE_LI_RemoveCargo : LogicEditorInspector
	{
		[SerializeField] private TextMesh tmTitle;
		[SerializeField] private TextMesh tmName;
		[SerializeField] private TextMesh tmCount;
		[SerializeField] private Button btnName;
		[SerializeField] private Button[] btnSubs;

		A_RemovePlayerCargo action;

		protected override System.Type InspectingType => typeof(A_RemovePlayerCargo);

		public override void Show(object e)
		{
			base.Show();

			action = (A_RemovePlayerCargo)e;

			tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(action);

			Repaint();
		}

		private void Repaint()
		{
			var ware = action.ware;
			var count = action.count;

			// eWare.num stands for "no ware chosen", so the label asks for a choice and the button
			// shows a plus icon instead of a find icon.
			if (ware != eWare.num) {
				tmName.text = Ware.GetWareName(ware);
				btnName.SetIcon(LogicIcons.EditorMain.Find);
			} else {
				tmName.text = Trl.Get("tChooseWare");
				btnName.SetIcon(LogicIcons.EditorMain.Plus);
			}

			tmCount.text = count.ToString();

			// The subtract buttons are disabled at zero, which matches the lower clamp in Add.
			for (int i = 0; i < btnSubs.Length; i++) {
				btnSubs[i].Toggle(count > 0);
			}
		}

		internal void ChooseWare()
		{
			Hide();

			var list = Find<LE_LI_CustomList>();

			// The array is indexed by the enum's integer value, so the selected index maps back to
			// a ware through a plain cast in SetWare.
			var wareNames = new string[(int)eWare.num];

			for (int i = 0; i < wareNames.Length; i++) {
				wareNames[i] = Ware.GetWareName((eWare)i);
			}

			list.Show(
				wareNames,
				"tChooseWare"
			);

			// Closing the list without a choice reopens this inspector; a selection goes through
			// SetWare.
			list.onClose = Show;

			list.onSelect = SetWare;
		}

		private void SetWare(int idx)
		{
			action.ware = (eWare)idx;

			Repaint();
			SetDirty();
		}

		internal void Add(int count)
		{
			// The count is clamped at zero, so 2 plus -5 gives 0 and not -3.
			action.count = math.max(0, action.count + count);
			Repaint();
			SetDirty();
		}
	}
}
