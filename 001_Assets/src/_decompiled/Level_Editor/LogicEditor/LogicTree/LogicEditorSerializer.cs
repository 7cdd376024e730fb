/*
 * Converts logic graphs between JSON saves and two forms: the level editor's editable node graph,
 * and runtime LogicNode GameObjects. Save writes each editor node's kind, target indices,
 * position, type id and payload, plus the nation config. Load rebuilds editor nodes from that data
 * and reconnects them through the drawer. CreateLogic reads the same save into NodeData records
 * with next/prev id lists and merges OR-joined conditions. It then repeatedly finds roots and
 * walks them, folding chains into one LogicNode and cutting links where a node must start its own
 * LogicNode, which the earlier one then activates by id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using JSON;
using UnityEngine;
using UnityEngine.Serialization;

namespace LevelEditor;

public static class LogicEditorSerializer
{
	/// <summary>
	/// Working record for CreateLogic only. Its id is the node's index in the save's node array,
	/// and next/prev hold the ids of linked nodes, which later steps remove entries from as they
	/// cut links.
	/// </summary>
	private class NodeData
	{
		/// <summary>
		/// The LogicNode this record's action or condition was added to. It stays null until then,
		/// and FindRoots treats null as not yet placed.
		/// </summary>
		public LogicNode createdNode;

		/// <summary>
		/// Set once the node heads its own LogicNode, reached by an activation call. A branched
		/// action is folded into a LogicNode only when it is the walk's root.
		/// </summary>
		public bool branched;

		/// <summary>
		/// Set only on the first condition of an OR merge, so FindRoots offers it as a root once
		/// even though its LogicNode already exists.
		/// </summary>
		public bool merged;

		/// <summary>
		/// Set when UnchainNodes cuts a link into this node. FindRoots falls back to such nodes
		/// when no unplaced node is free of predecessors.
		/// </summary>
		public bool entryPoint;

		public NodeCreationFlag creationFlag;

		public object creationFlagData;

		public readonly int id;

		public readonly Node.Type type;

		public readonly int typeId;

		public List<int> next = new List<int>();

		public List<int> prev = new List<int>();

		/// <summary>
		/// Cursor for GetNext; -1 means the node itself has not been yielded yet.
		/// </summary>
		private int index = -1;

		public NodeData(int id, Node.Type type, int typeId)
		{
			this.id = id;
			this.type = type;
			this.typeId = typeId;
		}

		/// <summary>
		/// Yields the node's own id first, then each id in next in order, then -1 until Reset. For
		/// example, id 2 with next [4, 7] gives 2, 4, 7, -1.
		/// </summary>
		public int GetNext()
		{
			if (index == next.Count)
			{
				return -1;
			}
			if (index == -1)
			{
				index = 0;
				return id;
			}
			return next[index++];
		}

		public void Reset()
		{
			index = -1;
		}
	}

	/// <summary>
	/// Exactly one field is set by AddLogicNode; the other is null.
	/// </summary>
	private struct LogicPair
	{
		public LogicAction action;

		public LogicCondition condition;
	}

	private enum NodeCreationFlag
	{
		None = 0,
		SingleConditionPath = 1
	}

	/// <summary>
	/// The index in this array is the action type id stored under "i" in saves. Inserting, removing
	/// or reordering entries changes which action every saved id loads as. Lookups match exact
	/// types only.
	/// </summary>
	private static readonly Type[] actions = new Type[77]
	{
		typeof(A_AddAsteroidBelt),
		typeof(A_AddAsteroidsField),
		typeof(A_AddGold),
		typeof(A_AddLocation),
		typeof(A_AddPlanet),
		typeof(A_AddPlanetRing),
		typeof(A_AddPlayerShip),
		typeof(A_AddSpaceLocation),
		typeof(A_AddStarSystem),
		typeof(A_AddWormhole),
		typeof(A_Add_Score),
		typeof(A_BlockDocking),
		typeof(A_BlockDockingRemove),
		typeof(A_CreateFleet),
		typeof(A_Create_Space_Station),
		typeof(A_Dialoque),
		typeof(A_Dialoque_Question),
		typeof(A_FinishCampaign),
		typeof(A_Node_Activate),
		typeof(A_QuestLog_Add),
		typeof(A_QuestLog_ClearAll),
		typeof(A_QuestLog_Remove),
		typeof(A_ReloadAllForFree),
		typeof(A_SendFleet),
		typeof(A_SetDefaultStarSystem),
		typeof(A_SetPlayerPosition),
		typeof(A_Set_Nation_Name),
		typeof(A_Set_Relation),
		typeof(A_Shop_AddShip),
		typeof(A_Shop_AddWare),
		typeof(A_Shop_ShipPrice),
		typeof(ShopAddGroupWare),
		typeof(ShopAddGroupShip),
		typeof(A_Create_Ground_Station),
		typeof(PlayerAddGroupShip),
		typeof(LogicActionSetFriend),
		typeof(LogicActionSetEnemy),
		typeof(PlayerAddGroupShipFleet),
		typeof(A_AddReputation),
		typeof(A_SetFleetNation),
		typeof(A_FleetAddShip),
		typeof(A_DestroyFleet),
		typeof(A_CreateJumpgate),
		typeof(A_JumpgateSetProgress),
		typeof(A_JumpgateSetParts),
		typeof(A_RemovePlayerCargo),
		typeof(A_EnableStationJobs),
		typeof(A_DisableStationJobs),
		typeof(A_SetupJobs),
		typeof(A_EnableAutoExpanse),
		typeof(A_DisableAutoExpanse),
		typeof(A_ChangeFleetColor),
		typeof(A_RestoreFleetColor),
		typeof(A_EnableTutorial),
		typeof(A_SelectFleet),
		typeof(A_UnselectFleet),
		typeof(LogicActionCreateFleetAtFleet),
		typeof(A_BlockExpanseStar),
		typeof(A_FleetPurchasable),
		typeof(A_ExplodeFleet),
		typeof(A_ShowWormholes),
		typeof(A_HideWormholes),
		typeof(A_RefuelAll),
		typeof(A_RepairAll),
		typeof(A_SetupAllFull),
		typeof(A_Shop_AddPremiumShips),
		typeof(A_Shop_AddStandardShips),
		typeof(A_BeginChapter),
		typeof(A_EndChapter),
		typeof(A_SingleConditionPath),
		typeof(A_ProtectFleet),
		typeof(A_EnableMapTutorial),
		typeof(A_BeginWar),
		typeof(A_EndWar),
		typeof(A_UpgradeAllSpeed),
		typeof(A_UpgradeAllHull),
		typeof(A_UpgradeAllWeapons)
	};

	/// <summary>
	/// Type ids of the actions that name their own targets (A_Node_Activate and
	/// A_Dialoque_Question). It is filled once by InitSelfActionsCall.
	/// </summary>
	internal static int[] selfCallingActions;

	private static int nextCallingActionId;

	private static int dialogQuestionActionId;

	private static int chapterBeginActionId;

	private static int singleConditionPathActionId;

	/// <summary>
	/// Next group id for SingleConditionPath. It starts at 1 and, being static and never reset
	/// here, keeps counting across CreateLogic calls.
	/// </summary>
	private static int singleConditionPathItter = 1;

	/// <summary>
	/// Reverse linear search by node reference; it returns the last match or -1. Save uses it to
	/// turn links into positions in the filtered list.
	/// </summary>
	private static int IndexOf(this List<LogicEditorNode> nodes, Node node)
	{
		for (int index = nodes.Count - 1; index >= 0; index--)
		{
			if (nodes[index].node == node)
			{
				return index;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns -1 when the runtime type isn't listed exactly, for example a subclass of a listed
	/// type.
	/// </summary>
	private static int GetActionIndex(LogicAction action)
	{
		for (int index = actions.Length - 1; index >= 0; index--)
		{
			if (actions[index] == action.GetType())
			{
				return index;
			}
		}
		return -1;
	}

	private static int GetActionIndex(Type type)
	{
		for (int index = actions.Length - 1; index >= 0; index--)
		{
			if (actions[index] == type)
			{
				return index;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns false for a null or non-object save. Records, nations, links and OR merges are all
	/// set up before any root pass, because the passes read the prev/next counts those steps
	/// produce.
	/// </summary>
	public static bool CreateLogic(JSONObject save, Transform holder)
	{
		if (save == null || save.type != JSONObject.Type.OBJECT)
		{
			return false;
		}
		InitSelfActionsCall();
		CultureInfo currentCulture = CultureInfo.CurrentCulture;
		// Invariant culture keeps number text independent of the user's locale; the old culture is
		// restored before returning.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		LogicEditorDialogs.Clear();
		List<JSONObject> nodeSaves = save.GetField("nodes").list;
		NodeData[] data;
		CreateNodes(nodeSaves, out data);
		LoadNations(save);
		CreateBaseNations(holder);
		SetupLogicConnections(nodeSaves, ref data);
		MergeLogicalOR(nodeSaves, ref data, holder);
		int passes = 0;
		bool setActive = true;
		List<NodeData> roots = new List<NodeData>();
		// Each pass parses the current roots; cutting links and creating nodes exposes new roots
		// for the next pass. Only nodes created in the first pass start active. The loop stops
		// when FindRoots returns nothing or after 101 passes, and the error below fires once 100
		// or more passes ran.
		while (true)
		{
			FindRoots(roots, ref data);
			for (int i = 0; i < roots.Count; i++)
			{
				ParseLogicRoot(roots[i], nodeSaves, ref data, holder, setActive);
			}
			setActive = false;
			int pass = passes;
			passes = pass + 1;
			if (pass >= 100 || roots.Count == 0)
			{
				break;
			}
		}
		if (passes >= 100)
		{
			Debug.LogError("Loop exceeded!!");
		}
		CultureInfo.CurrentCulture = currentCulture;
		return true;
	}

	private static string DebugNode(NodeData data)
	{
		string typeName = ((data.type == Node.Type.Action) ? $"{actions[data.typeId].Name}" : ((LogicCondition.eCondition)data.typeId).ToString());
		return $"{data.id} nodetype {data.type} type {typeName} merged? {data.merged} branched? {data.branched} created node: {data.createdNode} prev: {data.prev.Count} next: {data.next.Count}";
	}

	private static void DebugPrevNodesOf(NodeData[] data, NodeData node)
	{
		List<int> prev = node.prev;
		for (int i = 0; i < prev.Count; i++)
		{
			Debug.Log(DebugNode(data[prev[i]]));
		}
	}

	/// <summary>
	/// The null check makes every call after the first do nothing.
	/// </summary>
	private static void InitSelfActionsCall()
	{
		if (selfCallingActions == null)
		{
			nextCallingActionId = GetActionIndex(typeof(A_Node_Activate));
			dialogQuestionActionId = GetActionIndex(typeof(A_Dialoque_Question));
			chapterBeginActionId = GetActionIndex(typeof(A_BeginChapter));
			singleConditionPathActionId = GetActionIndex(typeof(A_SingleConditionPath));
			selfCallingActions = new int[2] { nextCallingActionId, dialogQuestionActionId };
		}
	}

	/// <summary>
	/// Adds an always-active LogicNode with id -1000 that sets the starting relation for nation
	/// pairs from LogicEditorNationConfig, so LoadNations must run first. The inner loop counts
	/// down from i and skips i itself, giving 0+1+...+12 = 78 A_Set_Relation actions.
	/// </summary>
	private static void CreateBaseNations(Transform holder)
	{
		GameObject nationsObject = new GameObject("Nations");
		LogicNode logicNode = nationsObject.AddComponent<LogicNode>();
		logicNode.isActive = true;
		logicNode.id = -1000;
		nationsObject.transform.parent = holder;
		for (int i = 0; i < 13; i++)
		{
			for (int other = i; other >= 0; other--)
			{
				if (i != other)
				{
					logicNode.actions.Add(new A_Set_Relation
					{
						nationA = (eNation)i,
						nationB = (eNation)other,
						enemy = LogicEditorNationConfig.AreEnemies(i, other)
					});
				}
			}
		}
	}

	private static void LoadNations(JSONObject save)
	{
		LogicEditorNationConfig.Load(save.GetField("nations").str);
	}

	/// <summary>
	/// A missing "t" throws; a missing "i" leaves type id -1.
	/// </summary>
	private static void CreateNodes(List<JSONObject> nodes, out NodeData[] editorNodes)
	{
		editorNodes = new NodeData[nodes.Count];
		for (int i = 0; i < nodes.Count; i++)
		{
			int nodeType = -1;
			nodes[i].GetField(ref nodeType, "t");
			if (nodeType == -1)
			{
				throw new Exception("Invalid node type on load, index " + i);
			}
			int typeId = -1;
			nodes[i].GetField(ref typeId, "i");
			editorNodes[i] = new NodeData(i, (Node.Type)nodeType, typeId);
		}
	}

	/// <summary>
	/// Creates an inactive GameObject positioned from the saved x and y, which default to 0. Its id
	/// equals the record id, which is the number AddNodeNextCall writes into activation actions.
	/// allConditionsTrue starts true, so the conditions on it are combined with AND.
	/// </summary>
	private static LogicNode CreateNode(NodeData data, JSONObject node, Transform holder)
	{
		LogicNode logicNode = new GameObject($"{data.id}").AddComponent<LogicNode>();
		logicNode.id = data.id;
		logicNode.name = ((data.type == Node.Type.Action) ? "A" : "C") + data.id;
		logicNode.isActive = false;
		logicNode.allConditionsTrue = true;
		logicNode.transform.parent = holder;
		float x = 0f;
		float y = 0f;
		node.GetField(ref x, "x");
		node.GetField(ref y, "y");
		logicNode.transform.localPosition = new Vector3(x, y);
		return logicNode;
	}

	/// <summary>
	/// Mirrors each saved "n" list into prev of its targets. Self-links are logged and dropped, so
	/// a node never counts itself as a predecessor.
	/// </summary>
	private static void SetupLogicConnections(List<JSONObject> nodes, ref NodeData[] editorNodes)
	{
		for (int i = 0; i < nodes.Count; i++)
		{
			JSONObject connections = nodes[i].GetField("n");
			for (int j = 0; j < connections.Count; j++)
			{
				if (connections[j].i == i)
				{
					Debug.LogError($"[Connection anomaly] Node is connecting itself -> {i} {DebugNode(editorNodes[i])}");
					continue;
				}
				// Duplicate links in a save stay as duplicate entries in both lists.
				editorNodes[i].next.Add((int)connections[j].i);
				editorNodes[connections[j].i].prev.Add(i);
			}
		}
	}

	/// <summary>
	/// Fills ret in up to three tiers. First it takes unplaced or just-merged nodes with no
	/// predecessors; if there are none, unplaced entry points. If still none, each unplaced node is
	/// logged and ret stays empty, which ends CreateLogic's loop.
	/// </summary>
	private static void FindRoots(List<NodeData> ret, ref NodeData[] data)
	{
		ret.Clear();
		for (int i = 0; i < data.Length; i++)
		{
			if (data[i].merged || !(data[i].createdNode != null))
			{
				if (data[i].prev.Count == 0)
				{
					ret.Add(data[i]);
				}
				// Clearing merged here means a merged node is offered as a root in one pass only.
				data[i].merged = false;
			}
		}
		if (ret.Count != 0)
		{
			return;
		}
		for (int j = 0; j < data.Length; j++)
		{
			if (!(data[j].createdNode != null) && data[j].entryPoint)
			{
				ret.Add(data[j]);
			}
		}
		if (ret.Count != 0)
		{
			return;
		}
		for (int k = 0; k < data.Length; k++)
		{
			if (!(data[k].createdNode != null))
			{
				Debug.LogError("Logic parser cannot find loop entry point on node " + DebugNode(data[k]));
			}
		}
	}

	/// <summary>
	/// Conditions whose only target is the same multi-predecessor node become one LogicNode with
	/// allConditionsTrue false, so any one of them is enough. For example, C1 → A and C2 → A give
	/// one LogicNode with C1's id holding both conditions. A loses both as predecessors, and C1,
	/// marked merged and branched with its prev cleared, becomes a root.
	/// </summary>
	private static void MergeLogicalOR(List<JSONObject> nodes, ref NodeData[] data, Transform holder)
	{
		List<NodeData> conditions = new List<NodeData>();
		for (int i = 0; i < data.Length; i++)
		{
			if (!NeedBranching(data[i]))
			{
				continue;
			}
			NodeData node = data[i];
			for (int j = 0; j < node.prev.Count; j++)
			{
				NodeData previous = data[node.prev[j]];
				// A condition qualifies only if this node is its single target.
				if (previous.type == Node.Type.Condition && previous.next.Count == 1)
				{
					conditions.Add(previous);
				}
			}
			if (conditions.Count < 2)
			{
				conditions.Clear();
				continue;
			}
			NodeData first = conditions[0];
			LogicNode mergedNode = CreateNode(first, nodes[first.id], holder);
			mergedNode.allConditionsTrue = false;
			// Every condition except the first is removed from its predecessors' next lists; the
			// first keeps its incoming links.
			for (int c = conditions.Count - 1; c > 0; c--)
			{
				NodeData condition = conditions[c];
				for (int p = condition.prev.Count - 1; p >= 0; p--)
				{
					data[condition.prev[p]].next.Remove(condition.id);
				}
			}
			for (int c = conditions.Count - 1; c >= 0; c--)
			{
				NodeData condition = conditions[c];
				SetupLogicNode(nodes[condition.id], condition, mergedNode);
				for (int n = condition.next.Count - 1; n >= 0; n--)
				{
					// false keeps the target from becoming an entry point. The condition's own
					// next list still holds the target, so the walk from the merged root reaches
					// it.
					UnchainNodes(condition, data[condition.next[n]], false);
				}
			}
			first.branched = true;
			first.merged = true;
			for (int c = conditions.Count - 1; c >= 0; c--)
			{
				conditions[c].prev.Clear();
			}
			conditions.Clear();
		}
	}

	/// <summary>
	/// Walks from root depth-first with an explicit stack, adding reachable actions and tied
	/// conditions to one LogicNode. A node that must start its own LogicNode instead gets an
	/// A_Node_Activate here and has its link cut. A root that already has a LogicNode, from an OR
	/// merge, is extended rather than recreated.
	/// </summary>
	private static void ParseLogicRoot(NodeData root, List<JSONObject> nodes, ref NodeData[] data, Transform holder, bool setActive)
	{
		LogicNode logicNode;
		if (root.createdNode == null)
		{
			logicNode = CreateNode(root, nodes[root.id], holder);
			logicNode.isActive = setActive;
		}
		else
		{
			logicNode = root.createdNode;
		}
		// Both guards cap iterations at 300, so a malformed graph ends with a logged error; the
		// inner guard resets for each stack top.
		int outerGuard = 300;
		List<NodeData> stack = new List<NodeData> { root };
		while (stack.Count != 0 && outerGuard > 0)
		{
			outerGuard--;
			int innerGuard = 300;
			while (true)
			{
				// The first GetNext on a node returns the node itself. That is how the root gets
				// processed. For a node already placed through its parent, the repeat lands in the
				// created-node branch below.
				int next = stack[^1].GetNext();
				if (next == -1 || innerGuard <= 0)
				{
					break;
				}
				innerGuard--;
				NodeData current = stack[^1];
				NodeData nextNode = data[next];
				bool push = true;
				// A target already in another LogicNode, or an unbranched entry point in this one,
				// is linked by activation. Otherwise it is already part of this chain and nothing
				// is added.
				if (nextNode.createdNode != null)
				{
					if (nextNode.createdNode != logicNode || (nextNode.entryPoint && !nextNode.branched))
					{
						AddNodeNextCall(logicNode, nextNode);
						UnchainNodes(current, nextNode);
					}
				}
				else if (nextNode.type == Node.Type.Action)
				{
					// An action starts its own LogicNode when several predecessors lead to it.
					// Unless it is this walk's root, it also does so when it was branched before
					// or begins a chapter. Reset lets it be walked from its start as a later root.
					if (NeedBranching(nextNode) || (nextNode != root && (nextNode.branched || nextNode.typeId == chapterBeginActionId)))
					{
						AddNodeNextCall(logicNode, nextNode);
						UnchainNodes(current, nextNode);
						nextNode.Reset();
						nextNode.branched = true;
						continue;
					}
					LogicPair logicPair = SetupLogicNode(nodes[next], nextNode, logicNode);
					// A chapter start whose PID isn't 1 leaves the whole LogicNode inactive, in
					// whichever pass it was created.
					if (logicPair.action is A_BeginChapter beginChapter && LogicHelper.PIDToInt(beginChapter) != 1)
					{
						logicNode.isActive = false;
					}
					// For actions this is true only for the self-calling ones. They take their
					// targets by id, so their successors are cut off to become roots.
					if (IsBranchingNode(nextNode))
					{
						if (nextNode.typeId == dialogQuestionActionId)
						{
							A_Dialoque_Question question = (A_Dialoque_Question)logicPair.action;
							// One already-branched target becomes both answers, and two targets
							// map to yes then no in next order. Otherwise the first target
							// replaces the yes answer if the saved yes is non-zero, and the no
							// answer if not.
							if (nextNode.next.Count == 1 && data[nextNode.next[0]].branched)
							{
								question.activateNodeNo = (question.activateNodeYes = data[nextNode.next[0]].id);
							}
							else if (nextNode.next.Count == 2)
							{
								question.activateNodeYes = data[nextNode.next[0]].id;
								question.activateNodeNo = data[nextNode.next[1]].id;
							}
							else if (nextNode.next.Count > 0)
							{
								int target = data[nextNode.next[0]].id;
								if (question.activateNodeYes != 0)
								{
									question.activateNodeYes = target;
								}
								else
								{
									question.activateNodeNo = target;
								}
							}
							else
							{
								Debug.LogWarning("No outer connection for A_Dialog_Question on node - " + DebugNode(nextNode));
							}
						}
						else if (nextNode.typeId == nextCallingActionId)
						{
							if (nextNode.next.Count > 0)
							{
								// Only the first target is activated; any further targets are
								// still cut off below.
								A_Node_Activate activate = (A_Node_Activate)logicPair.action;
								activate.id = data[nextNode.next[0]].id;
								activate.force = true;
							}
							else
							{
								Debug.LogWarning("No outer connection for A_Node_Activate on node - " + DebugNode(nextNode));
							}
						}
						UnchainNextNodes(nextNode, ref data);
						// If the root itself is self-calling, the stack top is popped. Otherwise
						// the action is simply not pushed.
						if (current == nextNode)
						{
							break;
						}
						continue;
					}
				}
				else if (CanTieConditions(ref data, nextNode))
				{
					// A tied condition joins this LogicNode's conditions. If a SingleConditionPath
					// action tagged it, the node also gets an A_SingleConditionPath carrying the
					// group id.
					SetupLogicNode(nodes[next], nextNode, logicNode);
					if ((nextNode.creationFlag & NodeCreationFlag.SingleConditionPath) != 0)
					{
						logicNode.actions.Add(new A_SingleConditionPath
						{
							ID = (int)nextNode.creationFlagData
						});
					}
				}
				else
				{
					// An untied condition starts its own LogicNode, activated from here. After a
					// SingleConditionPath action it takes that action's group id, allocated on
					// first use, so all conditions after one such action share an id: 1 for the
					// first such action in a session, 2 for the next.
					AddNodeNextCall(logicNode, nextNode);
					UnchainNodes(current, nextNode);
					nextNode.Reset();
					push = false;
					if (current.typeId == singleConditionPathActionId)
					{
						nextNode.creationFlag |= NodeCreationFlag.SingleConditionPath;
						if (current.creationFlagData == null)
						{
							current.creationFlagData = singleConditionPathItter++;
						}
						nextNode.creationFlagData = current.creationFlagData;
					}
				}
				// The Contains check keeps a node that leads back into the stack from being pushed
				// twice.
				if (push && !stack.Contains(nextNode))
				{
					stack.Add(nextNode);
				}
			}
			int index = stack.Count - 1;
			stack.RemoveAt(index);
			if (innerGuard == 0)
			{
				Debug.LogError("Infinite inner loop detected! Aborting");
			}
		}
		if (outerGuard == 0)
		{
			Debug.LogError("Infinite loop detected! Aborting");
		}
	}

	/// <summary>
	/// A condition ties when it has no predecessors. It also ties when its first predecessor has it
	/// as the only target and either that predecessor is its sole one and a condition, or it is an
	/// entry point. So a condition right after a single-target condition is ANDed with it.
	/// </summary>
	private static bool CanTieConditions(ref NodeData[] data, NodeData node)
	{
		if (node.prev.Count == 0)
		{
			return true;
		}
		bool singleConditionParent = node.prev.Count == 1 && data[node.prev[0]].type == Node.Type.Condition;
		bool parentHasSingleNext = data[node.prev[0]].next.Count == 1;
		return (singleConditionParent || node.entryPoint) && parentHasSingleNext;
	}

	private static LogicPair SetupLogicNode(JSONObject nodeSave, NodeData node, LogicNode mergingNode)
	{
		LogicPair result = AddLogicNode(nodeSave, node, mergingNode, out var serializable);
		if (serializable != null)
		{
			LoadNodeData(nodeSave, serializable);
		}
		return result;
	}

	/// <summary>
	/// Only nextNode.prev changes; node.next keeps the link, so an ongoing GetNext walk still
	/// visits it. The OR merge passes false so its targets aren't marked as entry points.
	/// </summary>
	private static void UnchainNodes(NodeData node, NodeData nextNode, bool allowEntryPoint = true)
	{
		nextNode.prev.Remove(node.id);
		if (allowEntryPoint)
		{
			nextNode.entryPoint = true;
		}
	}

	private static void UnchainNextNodes(NodeData node, ref NodeData[] data)
	{
		for (int i = 0; i < node.next.Count; i++)
		{
			UnchainNodes(node, data[node.next[i]]);
		}
	}

	private static void UnchainPreviousNodes(NodeData node, ref NodeData[] data)
	{
		for (int i = 0; i < node.prev.Count; i++)
		{
			UnchainNodes(data[node.prev[i]], node);
		}
	}

	/// <summary>
	/// True for every condition and for the two self-calling actions. ParseLogicRoot checks it only
	/// for actions.
	/// </summary>
	private static bool IsBranchingNode(NodeData node)
	{
		if (node.type == Node.Type.Condition)
		{
			return true;
		}
		if (node.type == Node.Type.Action)
		{
			for (int index = selfCallingActions.Length - 1; index >= 0; index--)
			{
				if (node.typeId == selfCallingActions[index])
				{
					return true;
				}
			}
		}
		return false;
	}

	private static bool NeedBranching(NodeData node)
	{
		return node.prev.Count > 1;
	}

	/// <summary>
	/// Records editorNode as the node's LogicNode. An action is created from actions[typeId]; a
	/// condition takes typeId as its enum value. Every condition gets a payload, but only actions
	/// implementing ILogicNodeSerializable do.
	/// </summary>
	private static LogicPair AddLogicNode(JSONObject nodeSave, NodeData data, LogicNode editorNode, out ILogicNodeSerializable serializable)
	{
		data.createdNode = editorNode;
		LogicPair result;
		if (data.type == Node.Type.Action)
		{
			int systemId = -1;
			// A saved "l" other than -1 puts a SetDefaultStarSystem ahead of the action; for
			// example, 5 gives id "S5".
			nodeSave.GetField(ref systemId, "l");
			if (systemId != -1)
			{
				editorNode.actions.Add(new SetDefaultStarSystem
				{
					id = "S" + systemId
				});
			}
			LogicAction logicAction = LogicAction.Create(actions[data.typeId], null);
			editorNode.actions.Add(logicAction);
			result.action = logicAction;
			result.condition = null;
			serializable = logicAction as ILogicNodeSerializable;
		}
		else
		{
			LogicCondition logicCondition = new LogicCondition();
			logicCondition.condition = (LogicCondition.eCondition)data.typeId;
			editorNode.conditions.Add(logicCondition);
			result.action = null;
			result.condition = logicCondition;
			serializable = logicCondition;
		}
		return result;
	}

	/// <summary>
	/// Activates the LogicNode whose id equals data.id, which keeps a cut link working at runtime.
	/// </summary>
	private static void AddNodeNextCall(LogicNode mergingNode, NodeData data)
	{
		mergingNode.actions.Add(new A_Node_Activate
		{
			setTo = true,
			id = data.id
		});
	}

	/// <summary>
	/// An absent or empty "s" leaves the object's defaults in place.
	/// </summary>
	private static void LoadNodeData(JSONObject node, ILogicNodeSerializable serializable)
	{
		string serializedData = "";
		node.GetField(ref serializedData, "s");
		if (!string.IsNullOrEmpty(serializedData))
		{
			serializable.Load(serializedData);
		}
	}

	/// <summary>
	/// Returns false for a null or non-object save. All editor nodes are created first, so the
	/// second loop can connect any pair by index. Collider updates stay off until the end.
	/// </summary>
	public static bool Load(JSONObject save, LogicEditorManager manager)
	{
		if (save == null || save.type != JSONObject.Type.OBJECT)
		{
			return false;
		}
		CultureInfo currentCulture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		List<JSONObject> nodeSaves = save.GetField("nodes").list;
		LogicEditorNode[] editorNodes = new LogicEditorNode[nodeSaves.Count];
		LogicNodeDrawer.DisableColliderUpdate(disable: true);
		for (int i = 0; i < nodeSaves.Count; i++)
		{
			JSONObject nodeSave = nodeSaves[i];
			int nodeType = -1;
			nodeSave.GetField(ref nodeType, "t");
			if (nodeType == -1)
			{
				throw new Exception("Invalid node type on load, index " + i);
			}
			LogicEditorNode editorNode = manager.AddNode(nodeType);
			float x = 0f;
			float y = 0f;
			nodeSave.GetField(ref x, "x");
			nodeSave.GetField(ref y, "y");
			editorNode.transform.localPosition = new Vector3(x, y);
			editorNodes[i] = editorNode;
		}
		for (int j = 0; j < nodeSaves.Count; j++)
		{
			JSONObject connections = nodeSaves[j].GetField("n");
			ILogicNodeSerializable serializable = null;
			int typeId = -1;
			nodeSaves[j].GetField(ref typeId, "i");
			LogicAction logicAction = null;
			// Localizable actions read their system id from "l", which is 0 when absent;
			// CreateLogic instead treats -1 as absent.
			if (editorNodes[j].node.type == Node.Type.Action)
			{
				logicAction = (((ActionNode)editorNodes[j].node).action = LogicAction.Create(actions[typeId], editorNodes[j]));
				serializable = logicAction as ILogicNodeSerializable;
				if (logicAction is ILogicLocalizable localizable)
				{
					int systemId = 0;
					nodeSaves[j].GetField(ref systemId, "l");
					localizable.SystemID = systemId;
				}
			}
			else
			{
				LogicCondition logicCondition = (((ConditionNode)editorNodes[j].node).condition = new LogicCondition(editorNodes[j]));
				logicCondition.condition = (LogicCondition.eCondition)typeId;
				serializable = logicCondition;
			}
			if (serializable != null)
			{
				string serializedData = "";
				nodeSaves[j].GetField(ref serializedData, "s");
				if (!string.IsNullOrEmpty(serializedData))
				{
					serializable.Load(serializedData);
				}
			}
			if (logicAction != null && logicAction is ILogicIdentifiable item)
			{
				LogicEditorManager.RegisterItem(item);
			}
			// Targets are positions in the saved array.
			for (int k = 0; k < connections.Count; k++)
			{
				manager.drawer.ConnectNodes(editorNodes[j], editorNodes[connections[k].i], default(Color), isInitialization: true, skipLogicalConnection: false);
			}
		}
		if (Project.Current.campaignData.type == Campaign.Type.Standard)
		{
			StandardCampaignLocalization.LoadDialogs(Project.Current.ID);
		}
		else
		{
			SocialCampaignLocalization.LoadDialogs();
		}
		LoadNations(save);
		// Runs after every node is connected, so dialog questions and activation actions can take
		// their targets from the drawn connections.
		for (int l = 0; l < nodeSaves.Count; l++)
		{
			editorNodes[l].UpdateIcon();
			editorNodes[l].UpdateTitle();
			LogicEditorManager.UpdateIdentifiable(editorNodes[l], skipChange: true);
			if (editorNodes[l].node.type != Node.Type.Action)
			{
				continue;
			}
			ILogicEntity logicRef = editorNodes[l].LogicRef;
			if (logicRef is A_Dialoque_Question question)
			{
				question.LinkDataViaConnections();
				continue;
			}
			A_Node_Activate activate = logicRef as A_Node_Activate;
			if (activate != null)
			{
				activate.LinkDataViaConnections();
			}
		}
		LogicNodeDrawer.DisableColliderUpdate(disable: false);
		CultureInfo.CurrentCulture = currentCulture;
		return true;
	}

	/// <summary>
	/// nodes is changed in place: every entry whose node, action or condition is null is removed.
	/// Saved links are indices into that filtered list, the same ids CreateLogic and Load assign.
	/// </summary>
	public static JSONObject Save(List<LogicEditorNode> nodes)
	{
		JSONObject save = new JSONObject();
		JSONObject nodeArray = new JSONObject(JSONObject.Type.ARRAY);
		CultureInfo currentCulture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Walking backward lets RemoveAt run without skipping the following entry.
		for (int index = nodes.Count - 1; index >= 0; index--)
		{
			if (nodes[index].node == null)
			{
				nodes.RemoveAt(index);
			}
			else if (nodes[index].node.type == Node.Type.Action)
			{
				if (((ActionNode)nodes[index].node).action == null)
				{
					nodes.RemoveAt(index);
				}
			}
			else if (((ConditionNode)nodes[index].node).condition == null)
			{
				nodes.RemoveAt(index);
			}
		}
		for (int i = 0; i < nodes.Count; i++)
		{
			JSONObject nodeSave = new JSONObject();
			JSONObject connections = new JSONObject(JSONObject.Type.ARRAY);
			for (int j = 0; j < nodes[i].node.next.Count; j++)
			{
				// Links to nodes no longer in the list are dropped.
				int target = IndexOf(nodes, nodes[i].node.next[j]);
				if (target != -1)
				{
					connections.Add(target);
				}
			}
			nodeSave.AddField("t", (int)nodes[i].node.type);
			nodeSave.AddField("n", connections);
			nodeSave.AddField("x", GameExtensions.RoundToDecimals(nodes[i].transform.localPosition.x, 1));
			nodeSave.AddField("y", GameExtensions.RoundToDecimals(nodes[i].transform.localPosition.y, 1));
			ILogicNodeSerializable serializable = null;
			ILogicLocalizable localizable = null;
			int typeId = -1;
			if (nodes[i].node.type == Node.Type.Action)
			{
				LogicAction action = ((ActionNode)nodes[i].node).action;
				// An action whose exact type isn't in actions throws here.
				typeId = GetActionIndex(action);
				serializable = action as ILogicNodeSerializable;
				localizable = action as ILogicLocalizable;
				if (typeId == -1)
				{
					throw new Exception($"Cannot find action node type {action.GetType()}");
				}
			}
			else
			{
				LogicCondition condition = ((ConditionNode)nodes[i].node).condition;
				typeId = (int)condition.condition;
				serializable = condition;
			}
			nodeSave.AddField("i", typeId);
			// "l" is written only for localizable actions, and "s" for serializable actions and
			// every condition.
			if (localizable != null)
			{
				nodeSave.AddField("l", localizable.SystemID);
			}
			if (serializable != null)
			{
				nodeSave.AddField("s", serializable.Save());
			}
			nodeArray.Add(nodeSave);
		}
		save.AddField("nodes", nodeArray);
		save.AddField("nations", LogicEditorNationConfig.GetSave());
		CultureInfo.CurrentCulture = currentCulture;
		return save;
	}
}
