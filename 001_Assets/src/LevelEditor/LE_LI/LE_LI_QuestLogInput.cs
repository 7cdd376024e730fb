/*
 * Wraps a multiline input for the quest-log inspector: it reads and writes the text, maps null to
 * empty, and shows or hides a button.
 */
using UI;

namespace LevelEditor
{
	public class LE_LI_QuestLogInput : LevelEditorInspector
	{
		[UnityEngine.SerializeField] private UnityEngine.GameObject btn;
		[UnityEngine.SerializeField] private UnityEngine.Transform bkg;
		[UnityEngine.SerializeField] private UnityEngine.Transform frame;

		public MUI_MultilineInputText input;

		public void Toggle(bool toggle)
		{
			btn.SetActive(toggle);
		}

		public void SetText(string desc)
		{
			// Null is replaced with empty so the input never receives null.
			if (desc == null)
				desc = string.Empty;

			input.text = desc;
		}

		public string GetText()
		{
			return input.text;
		}
	}
}
