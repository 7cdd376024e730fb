/*
 * Extension helpers that map logic objects to editor nodes and translated titles. Titles and
 * descriptions look up the node's entry in the node-type tree and translate its name, with "_D"
 * appended for the description. GetNode casts its argument to LogicAction.
 */
using UnityEngine;
using UI;

namespace LevelEditor
{
	internal static class LogicEditorNodeHelper
	{
		public static LogicEditorNode GetNode(this ILogicIdentifiable identifiable)
		{
			return ((LogicAction)(identifiable)).Node;
		}
		public static string GetNodeTitle(this ILogicEntity action)
		{
			return action.Node.GetNodeTitle();
		}
		public static string GetNodeTitle(this LogicEditorNode node)
		{
			return Trl.Get(NodeTypeListitem.GetItem(node.node).name);
		}
		public static string GetNodeDescription(this LogicEditorNode node)
		{
			return Trl.Get(NodeTypeListitem.GetItem(node.node).name + "_D");
		}
		public static bool IsLogicNode(this LogicEditorNode node)
		{
			return node.type == LogicEditorNode.Type.Action || node.type == LogicEditorNode.Type.Condition;
		}
	}
}
