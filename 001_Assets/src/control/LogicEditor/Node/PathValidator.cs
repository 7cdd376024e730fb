/*
 * Checks whether a node is reached by the content that another node provides. The reference node's
 * identifiable gives the type, ID and lifetime to look for. Validate_V2 sets these in static
 * fields and traces from the node with PathTracer_V2. The trace calls NodeFound for path nodes and
 * PathFound to scan the cached roots. Each finding is recorded as an attribute at a depth in a
 * shared static list, and AnalyzeDepth reduces the list to one result. All per-call state is
 * static, so one validation must finish before the next begins.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace LevelEditor
{
	public static class PathValidator
	{
		[IconAtlas]
		public enum Attribute
		{
			/// <summary>
			/// The values are bit flags combined with |, so a result can hold several at once.
			/// </summary>
			None = 0,
			OK = 1,
			MissingContent = 2,
			Disposed = 4,
			IsSelf = 8
		}

		private struct PathValidation
		{
			public Attribute attribute;
			public int depth;
		}

		public static bool rootSynced = false;
		private static readonly List<Node> roots = new List<Node>();

		private static readonly List<PathValidation> pathValidations = new List<PathValidation>();

		public static Attribute Validate(Node nodeToValidate, Node inTermsOfNode)
		{
			// A reference node without an identifiable gives nothing to look for, so the result is
			// OK.
			if (!ParseNode(inTermsOfNode, out var nodeType, out var lifetime, out var nodeId))
			{
				return Attribute.OK;
			}

			// When validating a root itself, the result is OK only if the reference node is also a
			// root. Otherwise it falls through to MissingContent.
			if (Node.IsRoot(nodeToValidate))
			{
				if (Node.IsRoot(inTermsOfNode))
				{
					// Quest validation
					return Attribute.OK;
				}

				if (!NeedFinalizationCheck(nodeToValidate, lifetime))
				{
					return Attribute.OK;
				}

				return Attribute.MissingContent;
			}

			try
			{
				return Validate_V2(nodeToValidate, nodeType, nodeId, lifetime);
			}
			catch (Exception ex)
			{
				// Any exception thrown during tracing is logged and treated as OK.
				Debug.LogError("Error occured in node validate, but allow it, error: " + ex);
				return Attribute.OK;
			}
		}

		private static bool NeedFinalizationCheck(Node nodeToValidate, LifetimeType lifetime)
		{
			return true;
		}

		/// <summary>
		/// Walks each precomputed path from index 1 and then the roots. The same checks as
		/// NodeFound are applied inline, with printRoot playing the part of _isRootLookup.
		/// </summary>
		private static Attribute Validate_V1(Node nodeToValidate, Type nodeType, string nodeId, LifetimeType lifetime)
		{
			if (!rootSynced)
			{
				SyncRoots();
			}

			if (!NeedFinalizationCheck(nodeToValidate, lifetime))
			{
				return Attribute.OK;
			}

			Attribute attribute = 0;
			List<List<Node>> allPaths = PathTracer_V1.Trace(nodeToValidate);
			int maxDepth = 0;
			var anyFound = false;
			pathValidations.Clear();
			for (int i = 0; i < allPaths.Count; i++)
			{
				List<Node> path = allPaths[i];
				int pathCount = path.Count;
				maxDepth = math.max(maxDepth, pathCount);
				// Indices past the path read the roots. A 3-node path with 2 roots visits j 1..4,
				// where j 3 and 4 are roots[0] and roots[1].
				int length = pathCount + roots.Count;
				var printRoot = false;
				for (int jdx = 1; jdx < length; jdx++)
				{
					Node node;
					if (jdx < pathCount)
					{
						node = path[jdx];
					}
					else
					{
						node = roots[jdx - pathCount];
						printRoot = true;
					}
					string nodeContentId = null;
					if (node.type == Node.Type.Action)
					{
						if (node.logicIdentifiable == null)
						{
							LogicAction action = ((ActionNode) node).action;
							if (LogicHelper.IsTypeFinalizer(action.GetType()) && LogicHelper.IsSameTypeFinalizer(action.GetType(), nodeType))
							{
								MarkPath(jdx, Attribute.MissingContent);
							}

							continue;
						}

						if (node.logicIdentifiable.GetType() == nodeType)
						{
							nodeContentId = node.logicIdentifiable.GetID();
						}
					}
					else
					{
						nodeContentId = ((ConditionNode) node).condition.id;
						if (nodeContentId != nodeId && lifetime == LifetimeType.Anytime && !printRoot)
						{
							MarkPath(jdx, Attribute.Disposed);
						}
					}

					if (!string.IsNullOrEmpty(nodeContentId) && nodeContentId == nodeId)
					{
						if (LogicHelper.IsSuppressingFinalization(node, NodeFinalizationType.All))
						{
							MarkPath(jdx, Attribute.MissingContent);
						}
						else
						{
							anyFound = true;
							attribute |= Attribute.OK;
							MarkPath(jdx, Attribute.OK);
						}
					}
				}
			}

			if ((attribute & Attribute.OK) == 0)
			{
				attribute |= Attribute.MissingContent;
			}

			if (attribute == 0)
			{
				return Attribute.OK;
			}

			if (anyFound)
			{
				attribute |= AnalyzeDepth(maxDepth);
			}

			return attribute;
		}

		private static Attribute Validate_V2(Node nodeToValidate, Type nodeType, string nodeId, LifetimeType lifetime)
		{
			if (!rootSynced)
			{
				SyncRoots();
			}

			if (!NeedFinalizationCheck(nodeToValidate, lifetime))
			{
				return Attribute.OK;
			}

			// The statics are reset before tracing, since the callbacks read and write them.
			_isRootLookup = false;
			_foundMainContent = false;
			_attribute = 0;
			_nodeType = nodeType;
			_nodeId = nodeId;
			_lifetime = lifetime;
			pathValidations.Clear();
			// The returned depth caps the shallowest OK depth in AnalyzeDepth.
			var maxDepth = PathTracer_V2.Trace(nodeToValidate, PathFound, NodeFound);
			// If no OK was marked, MissingContent is added to the result.
			if ((_attribute & Attribute.OK) == 0)
			{
				_attribute |= Attribute.MissingContent;
			}

			if (_attribute == 0)
			{
				return Attribute.OK;
			}

			// Depth analysis runs only when unsuppressed matching content was found.
			if (_foundMainContent)
			{
				_attribute |= AnalyzeDepth(maxDepth);
			}

			return _attribute;
		}

		private static Type _nodeType;
		private static string _nodeId;
		private static LifetimeType _lifetime;

		private static bool _isRootLookup;
		private static bool _foundMainContent;
		private static Attribute _attribute;
		private static void PathFound(int maxDepth)
		{
			// Root nodes are checked at one past the given depth. The flag stops them from being
			// marked Disposed.
			_isRootLookup = true;
			// Skip 0; not needed since not in the path
			maxDepth += 1;
			for (int idx = roots.Count - 1; idx >= 0; idx--)
			{
				NodeFound(roots[idx], maxDepth);
			}

			_isRootLookup = false;
		}

		private static void NodeFound(Node node, int nidx)
		{
			string nodeContentId = null;
			if (node.type == Node.Type.Action)
			{
				if (node.logicIdentifiable == null)
				{
					LogicAction action = ((ActionNode) node).action;
					// An action with no identifiable only matters if it is a finalizer of the same
					// type. It then marks MissingContent at this depth.
					if (LogicHelper.IsTypeFinalizer(action.GetType()) && LogicHelper.IsSameTypeFinalizer(action.GetType(), _nodeType))
					{
						MarkPath(nidx, Attribute.MissingContent);
					}
					return;
				}

				if (node.logicIdentifiable.GetType() == _nodeType)
				{
					nodeContentId = node.logicIdentifiable.GetID();
				}
			}
			else
			{
				nodeContentId = ((ConditionNode) node).condition.id;
				// For an Anytime lifetime, a condition with another ID on the path marks Disposed.
				if (!IsEqualID(nodeContentId, _nodeId) && _lifetime == LifetimeType.Anytime && !_isRootLookup)
				{
					MarkPath(nidx, Attribute.Disposed);
				}
			}

			if (IsEqualID(nodeContentId, _nodeId))
			{
				// Matching content that suppresses all finalization counts as missing rather than
				// found.
				if (LogicHelper.IsSuppressingFinalization(node, NodeFinalizationType.All))
				{
					MarkPath(nidx, Attribute.MissingContent);
				}
				else
				{
					_foundMainContent = true;
					_attribute |= Attribute.OK;
					MarkPath(nidx, Attribute.OK);
				}
			}
		}

		private static bool IsEqualID(string source, string destination)
		{
			// A null or empty source never matches. Otherwise the lengths and each character must
			// be equal.
			if (source == null)
				return false;

			var sLen = source.Length;
			if (sLen == 0)
				return false;
			var dLen = destination.Length;
			if (sLen != dLen)
				return false;

			for (var i = 0; i < dLen; i++)
			{
				if (source[i] != destination[i])
					return false;
			}
			return true;
		}

		private static void MarkPath(int depth, Attribute attr)
		{
			var pv = new PathValidation();
			pv.attribute = attr;
			pv.depth = depth;
			pathValidations.Add(pv);
		}

		/// <summary>
		/// dmin is the shallowest OK depth, capped at maxDepth. The result is OK plus each non-OK
		/// mark shallower than dmin. Marks Disposed@2, OK@4 and MissingContent@5 with maxDepth 6
		/// give OK|Disposed.
		/// </summary>
		private static Attribute AnalyzeDepth(int maxDepth)
		{
			var dmin = maxDepth;
			Attribute final;
			for (int idx = pathValidations.Count - 1; idx >= 0; idx--)
			{
				if (pathValidations[idx].attribute == Attribute.OK)
				{
					dmin = math.min(dmin, pathValidations[idx].depth);
				}
			}

			final = Attribute.OK;
			for (int idx = pathValidations.Count - 1; idx >= 0; idx--)
			{
				if (pathValidations[idx].attribute != Attribute.OK && pathValidations[idx].depth < dmin)
				{
					final |= pathValidations[idx].attribute;
				}
			}

			return final;
		}

		/// <summary>
		/// Fills type, ID and lifetime from the node's identifiable. It returns false when there is
		/// none. Lifetime stays default unless the identifiable is an ILogicNodeLiveable.
		/// </summary>
		private static bool ParseNode(Node nodeToValidate, out Type nodeType, out LifetimeType lifetime, out string nodeId)
		{
			nodeType = null;
			lifetime = default;
			nodeId = null;
			if (nodeToValidate.logicIdentifiable == null)
			{
				return false;
			}

			nodeType = nodeToValidate.logicIdentifiable.GetType();
			nodeId = nodeToValidate.logicIdentifiable.GetID();
			if (nodeToValidate.logicIdentifiable is ILogicNodeLiveable liveable)
			{
				lifetime = liveable.LifetimeType;
			}

			return true;
		}

		private static void SyncRoots()
		{
			// The cache stays in use until rootSynced is set back to false.
			rootSynced = true;
			roots.Clear();
			var nodes = LogicEditorManager.GetItems<LogicEditorNode>();
			for (int idx = 0; idx < nodes.Count; idx++)
			{
				if (Node.IsRoot(nodes[idx].node))
				{
					roots.Add(nodes[idx].node);
				}
			}
		}
	}
}
