/*
 * An inspector that shows a text message. Awake stores the static instance and hides it, and
 * ShowMessage sets the text and reflows its line breaks.
 */
using UnityEngine;

namespace LevelEditor
{
	public class LevelEditorAlert : LevelEditorInspector{
	
		[SerializeField]
		TextMesh	tm;
		[SerializeField]
		private MUI_setup_LineBreak lineBreak;
		static LevelEditorAlert instance;

		protected override void Awake()
		{
			base.Awake();
			instance = this;
			Hide();
		}

		public override void Show(object msg) {
			base.Show(msg);
			tm.text = (string)msg;
			lineBreak.BreakNowText(true);
		}

		public static void ShowMessage(string msg) {
			instance.Show(msg);
		}
	}
}
