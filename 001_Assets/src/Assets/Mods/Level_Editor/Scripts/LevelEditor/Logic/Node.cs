/*
 * Nodes form a directed graph of editor logic. AddNext links both ends at once, so each entry in
 * one node's next list is matched by an entry in the other node's prev list. The subclasses carry
 * an action or a condition, and the underscore fields are scratch cursors and stamps that
 * PathTracer writes during its walks.
 */
using System.Collections.Generic;

namespace LevelEditor
{
	[System.Serializable]
	public abstract class Node
	{
		public enum Type
		{
			Action,
			Condition
		}

		public readonly Type type;
		public readonly List<Node> prev;
		public readonly List<Node> next;
		public readonly LogicEditorNode logicNode;
		public ILogicIdentifiable logicIdentifiable;
		public int _pathVisited,
			_loopVersion,
			_pathPreviousIndex,
			_pathNextIndex;
		public Node _pathPrevious;

		public Node(Type type, LogicEditorNode node)
		{
			this.type = type;
			logicNode = node;

			prev = new List<Node>();
			next = new List<Node>();
		}

		public void AddNext(Node node)
		{
			next.Add(node);
			node.prev.Add(this);
		}

		/// <summary>
		/// A node with no incoming links counts as a root, even if it has outgoing ones.
		/// </summary>
		public static bool IsRoot(Node node)
		{
			return node.prev.Count == 0;
		}
	}

	[System.Serializable]
	public class ActionNode : Node
	{
		public LogicAction action;

		public ActionNode(LogicEditorNode node) : base(Type.Action, node)
		{
		}
	}

	[System.Serializable]
	public class ConditionNode : Node
	{
		public LogicCondition condition;

		public ConditionNode(LogicEditorNode node) : base(Type.Condition, node)
		{
		}
	}
}
