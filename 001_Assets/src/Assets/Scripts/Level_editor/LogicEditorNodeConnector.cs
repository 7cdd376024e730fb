/*
 * Dragging this handle inside a node popup starts a connection from the popup's node in its drag
 * area.
 */
using UI;

namespace LevelEditor
{
	public class LogicEditorNodeConnector : MUI_Movable
	{
		public override void OnBeginMove()
		{
			LogicEditorNodePopupInspector popup = gameObject.GetComponentInParent<LogicEditorNodePopupInspector>();
			if(popup != null && popup.dragArea != null && popup.GetNode() != null)
			{
				popup.dragArea.StartConnect(popup.GetNode());
			}
		}
	}
}
