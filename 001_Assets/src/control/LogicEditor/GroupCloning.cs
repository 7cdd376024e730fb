/*
 * Copies a group of logic editor nodes to a new position and collapses the copy. Each child is
 * cloned through the manager with its offset from the group node kept. Links between children are
 * then rebuilt inside the copy. Next, identifier references that point at items inside the group
 * are remapped to the matching cloned items. Cloned and source children are matched by list index,
 * and both later steps rely on that order.
 */
using System.Collections.Generic;
using UnityEngine;
namespace LevelEditor
{
	public class GroupCloning
	{
		private readonly LogicEditorManager manager;
		private readonly LogicNodeDrawer drawer;

		public GroupCloning(LogicEditorManager manager, LogicNodeDrawer drawer)
		{
			this.manager = manager;
			this.drawer = drawer;
		}

		public void CloneGroup(LogicEditorGroupNode groupNode, Vector3 pos)
		{
			// The pivot is the group's offset from the group node. With the group node at (10,0,0)
			// and the group at (12,3,0), the pivot is (2,3,0), so cloning at (50,0,0) places the
			// copy at (52,3,0). A child at (11,1,0) lands at (51,1,0).
			var root = groupNode.transform.localPosition;
			var pivot = groupNode.nodeGroup.GetPosition() - root;

			var clonedGroup = NodeGroupUtility.Create(true);

			clonedGroup.SetPosition(pos + pivot);
			clonedGroup.SetSize(groupNode.nodeGroup.GetSize());
			
			foreach (var groupChildNode in groupNode.nodeGroup.nodes)
			{
				var clonedGroupChildNode = manager.CloneNode(groupChildNode, pos + (groupChildNode.transform.localPosition - root), true);
				clonedGroupChildNode.nodeGroup = null;
				// The nodes that are under group node doesn't get drawn by normal process. Instead,
				// collapse operation triggers show of those nodes, thus influencing them.
				clonedGroup.Add(clonedGroupChildNode);
			}
			// Connections and identifiers are handled only after every child is cloned, because
			// both index into clonedGroup.nodes by position.
			CloneInternalGroupConnections(groupNode, clonedGroup);
			UpdateClonedIdentifiables(groupNode.nodeGroup, clonedGroup);

			NodeGroupUtility.Collapse(clonedGroup);
		}

		private void CloneInternalGroupConnections(LogicEditorGroupNode groupNode, NodeGroup destGroup)
		{
			// Collider updates are paused while links are made in bulk. They are turned back on
			// only after the line data is refreshed.
			LogicNodeDrawer.DisableColliderUpdate(true);
			int clonedNodeIdx = 0;
			List<Node> nodes;
			int connected;
			foreach (var groupChildNode in groupNode.nodeGroup.nodes)
			{
				if (!LogicEditorNodeHelper.IsLogicNode(groupChildNode))
				{
					// Not a logic node...
					clonedNodeIdx++;
					continue;
				}
				nodes = groupChildNode.node.next;
				foreach (var node in nodes)
				{
					// IndexOf gives -1 for a target outside the group, and no link is drawn for
					// it.
					connected = groupNode.nodeGroup.nodes.IndexOf(node.logicNode);
					if (connected != -1)
					{
						drawer.ConnectNodes(destGroup.nodes[clonedNodeIdx], destGroup.nodes[connected], default, false, false);
					}

					// Every outgoing link reaches this call, including links that leave the group.
					SpecialCaseInternalClone(groupChildNode, node.logicNode, connected);
				}
				clonedNodeIdx++;
			}

			LogicNodeDrawer.UpdateLineMakerData();
			LogicNodeDrawer.DisableColliderUpdate(false);
		}

		/// <summary>
		/// For a dialogue question on node, a target outside the group (idx -1) sets activateNodeNo
		/// to 0 if that branch points at the target, and otherwise sets activateNodeYes to 0. The
		/// connection order is fixed in either case.
		/// </summary>
		private void SpecialCaseInternalClone(LogicEditorNode node, LogicEditorNode to, int idx)
		{
			if (node.LogicRef is A_Dialoque_Question dialogueQuestion)
			{
				var nodeNo = dialogueQuestion.activateNodeNo;
				if (idx == -1)
				{
					if (nodeNo == to.id)
					{
						dialogueQuestion.activateNodeNo = 0;
					}
					else
					{
						dialogueQuestion.activateNodeYes = 0;
					}	
				}
				dialogueQuestion.FixQuestionConnectionOrder();
			}
		}

		private void UpdateClonedIdentifiables(NodeGroup source, NodeGroup destination)
		{
			var clonedNodeIdx = 0;
			foreach (LogicEditorNode node in source.nodes)
			{
				// The index counts every source node, logic or not, so nodeIdx addresses the same
				// slot in destination.
				var nodeIdx = clonedNodeIdx++;
				if (LogicEditorNodeHelper.IsLogicNode(node))
				{
					// Retrieve the identifying node from source node. If not existant (Identifiable), 
					// skip it since there is no need to update.
					var identifying = LogicHelper.GetIdentifying(node);
					if (identifying == null)
					{
						// Not identifiable...
						continue;
					}
					var clonedNode = destination.nodes[nodeIdx];
					var clonedIdentifying = LogicHelper.GetIdentifying(clonedNode);
					ILogicIdentifiable[] identifiables = LogicEditorManager.GetItems(identifying);
					for (int jdx = 0; jdx < identifiables.Length; jdx++)
					{
						ILogicIdentifiable identifiable = identifiables[jdx];
						if (identifiable == null)
						{
							// Could be an invalid item...
							continue;
						}
						// Each referenced item is treated as a LogicAction to reach its editor
						// node. References to nodes outside the group are left as they were
						// cloned.
						LogicEditorNode identifiableNode = ((LogicAction)identifiable).Node;
						int idx = source.nodes.IndexOf(identifiableNode);
						if (idx == -1)
						{
							// Not within the group...
							continue;
						}
						ILogicIdentifiable[] clonedIdentifiables = destination.nodes[idx].GetComponents<ILogicIdentifiable>();
						foreach (var cIdentifiable in clonedIdentifiables)
						{
							// The first component on the cloned target with the same PID supplies
							// the ID written into reference slot jdx. The clone is refreshed after
							// each such write.
							if (cIdentifiable.PID == identifiable.PID)
							{
								LogicHelper.SetIndexedIdentifiable(clonedIdentifying, jdx, cIdentifiable.GetID());
								LogicEditorManager.UpdateIdentifiable(clonedNode, true);
								break;
							}
						}
					}
				}
			}
		}
	}
}
