/*
 * Shows a quest-log name in a multiline input and writes the edited text back on save, marking
 * only the node's name as dirty.
 */
namespace LevelEditor
{
	internal class LE_LI_QuestLog : LogicEditorInspector
	{
		[UnityEngine.SerializeField] private LE_LI_QuestLogInput input;

		protected override System.Type InspectingType => typeof(A_QuestLog_Add);

		ILogicIdentifiable quest;

		public override void Show(object obj)
		{
			base.Show();

			quest = (ILogicIdentifiable)obj;

			// A null name is turned into an empty string before it reaches the input.
			if (quest.Name == null)
				quest.Name = string.Empty;

			input.SetText(quest.Name);
		}

		internal void Save()
		{
			// Save assumes Show ran first, since quest is only assigned there.
			quest.Name = input.GetText();

			SetDirty(NodeDirtyFlags.Name);

			Hide();
		}
	}
}
