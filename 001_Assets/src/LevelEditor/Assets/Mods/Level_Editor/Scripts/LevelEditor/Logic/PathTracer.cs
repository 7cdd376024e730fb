/*
 * Walks the Node graph along prev or next links without recursion. It keeps per-node cursors in
 * the Node scratch fields instead of separate stacks. PathTracer_V2 runs a depth-first walk from
 * one node, reporting each reached node with its depth and each finished path with the deepest
 * depth so far. PathTracer.DetectLoops follows next links to report every edge of a cycle, and
 * Traverse runs a forward trace from each root. PathTracer_V1 returns backward paths as explicit
 * node lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;

namespace LevelEditor
{
	public static class PathTracer_V2
	{
		/// <summary>
		/// Each trace increments this value, so every node's stamp becomes stale and GetPrevious or
		/// GetNext resets its cursors on first touch, with no full reset pass.
		/// </summary>
		private static int traceItter = 1;

		/*
		NEw ITTERATRIVE version, much much faster than old recursive shit
	    Get each path with ending point from node
	    Last element in the path is the starting point
	    whole path: [first..last]
	    */

		public static int Trace(Node node, PathTracer.PathFound pathFound, PathTracer.NodeFound nodeFound)
		{
			traceItter++;

			int cycles = 1000; // max 1000 paths

			int depth = 1;
			int maxdepth = 1;
			Node cu = node;
			Node prevcu = node;

			do
			{
				cycles--;

				int nodeCycles = 1000; // allow 1000 backsteps (max 1000 nodes in same path until branching point)
				bool pathend = false;

				// GetPrevious advances the cursor on the current node, so repeated passes take its
				// incoming links in order. A node already stamped by this trace stops the descent,
				// so each node is reported at most once per trace.
				while ( (cu = PathTracer.GetPrevious(cu, traceItter)) != null && cu._pathVisited != traceItter && nodeCycles > 0 )
				{
					nodeCycles--;

					if ( cu._pathVisited != traceItter ) PathTracer.Reset(cu, traceItter);

					// _pathPrevious records the node the walk came from, and the backtrack below
					// climbs this chain.
					cu._pathPrevious = prevcu;
					prevcu = cu;

					pathend = true;
					nodeFound(cu, depth++);
					maxdepth = math.max(maxdepth, depth);
				}

				if ( nodeCycles == 0 ) Debug.LogError("Inifinite loop error in internal path trace");

				if ( pathend && pathFound != null ) pathFound(maxdepth);

				// Example: with A.prev=[B] and B.prev=[C], Trace(A) reports B at depth 1 and C at
				// depth 2, calls pathFound(3) and returns 3, one more than the deepest reported
				// depth. A start node with no prev links returns 1 and makes no callbacks.
				if ( cu == null && prevcu != node && prevcu != cu )
				{
					int loopSafety = 1000;

					// Climbs back toward the start, lowering depth by one per step, until a node
					// still has unexplored prev links. That node becomes cu, so the next pass
					// descends its next branch. Running out of nodes ends the outer loop.
					while ( prevcu != null && !PathTracer.AnyPrevious(prevcu) && loopSafety > 0 )
					{
						prevcu = prevcu._pathPrevious;
						loopSafety--;
						depth--;
					}

					depth++;

					if ( prevcu != null && !PathTracer.AnyPrevious(prevcu) )
					{
						prevcu = null;
					}

					cu = prevcu;

					if ( loopSafety == 0 ) Debug.LogError("Inifinite loop error in 2nd internal path trace");
				}
			}
			while ( cu != null && cycles > 0 );

			if ( cycles == 0 ) Debug.LogError("Inifinite loop error in path trace");

			return maxdepth;
		}

		// copy paste, change PathTracer.GetPrevious -> PathTracer.GetNext
		public static int TraceForward(Node node, PathTracer.PathFound pathFound, PathTracer.NodeFound nodeFound)
		{
			traceItter++;

			int cycles = 1000; // max 1000 paths

			int depth = 1;
			int maxdepth = 1;
			Node cu = node;
			Node prevcu = node;

			do
			{
				cycles--;

				int nodeCycles = 1000; // allow 1000 backsteps (max 1000 nodes in same path until branching point)
				bool pathend = false;

				while ( (cu = PathTracer.GetNext(cu, traceItter)) != null && cu._pathVisited != traceItter && nodeCycles > 0 )
				{
					nodeCycles--;

					if ( cu._pathVisited != traceItter ) PathTracer.Reset(cu, traceItter);

					cu._pathPrevious = prevcu;
					prevcu = cu;

					pathend = true;
					nodeFound(cu, depth++);
					maxdepth = math.max(maxdepth, depth);
				}

				if ( nodeCycles == 0 ) Debug.LogError("Inifinite loop error in internal path trace");

				if ( pathend && pathFound != null ) pathFound(maxdepth);

				if ( cu == null && prevcu != node && prevcu != cu )
				{
					int loopSafety = 1000;

					while ( prevcu != null && !PathTracer.AnyNext(prevcu) && loopSafety > 0 )
					{
						prevcu = prevcu._pathPrevious;
						loopSafety--;
						depth--;
					}

					depth++;

					if ( prevcu != null && !PathTracer.AnyNext(prevcu) )
					{
						prevcu = null;
					}

					cu = prevcu;

					if ( loopSafety == 0 ) Debug.LogError("Inifinite loop error in 2nd internal path trace");
				}
			}
			while ( cu != null && cycles > 0 );

			if ( cycles == 0 ) Debug.LogError("Inifinite loop error in path trace");

			return maxdepth;
		}
	}

	public class PathTracer
	{
		public delegate void PathFound(int maxDepth);
		public delegate void NodeFound(Node node, int depth);
		public delegate void CycleFound(LogicEditorNode from, LogicEditorNode to);

		public static Node GetPrevious(Node node, int version)
		{
			// The version overload resets the node the first time a given trace touches it; the
			// plain overload uses the cursor as it stands.
			if (node._pathVisited != version) Reset(node, version );
			return GetPrevious(node);
		}
		public static Node GetPrevious(Node node)
		{
			if (node._pathPreviousIndex == node.prev.Count) return null;
			return node.prev[node._pathPreviousIndex++];
		}

		/// <summary>
		/// Unlike GetPrevious, this returns the link under the cursor without advancing it.
		/// </summary>
		public static Node GetPreviousQuiet(Node node)
		{
			if ( node._pathPreviousIndex == node.prev.Count ) return null;
			return node.prev[node._pathPreviousIndex];
		}

		public static bool AnyPrevious(Node node)
		{
			return node._pathPreviousIndex != node.prev.Count;
		}

		public static Node GetNext(Node node)
		{
			if (node._pathNextIndex == node.next.Count) return null;
			return node.next[node._pathNextIndex++];
		}

		public static Node GetNext(Node node, int version)
		{
			if ( node._pathVisited != version ) Reset(node, version );
			return GetNext(node);
		}

		public static Node GetNextQuiet(Node node)
		{
			if ( node._pathNextIndex == node.next.Count ) return null;
			return node.next[node._pathNextIndex];
		}

		public static bool AnyNext(Node node)
		{
			return node._pathNextIndex != node.next.Count;
		}

		public static void Reset(Node node, int version)
		{
			node._pathPreviousIndex = 0;
			node._pathNextIndex = 0;
			node._pathPrevious = null;
			node._pathVisited = version;
			node._loopVersion = version;
		}

		/// <summary>
		/// Each cycle edge reaches cycleNode as a from and to pair. All scratch fields are reset
		/// before and after, so other traces start clean.
		/// </summary>
		public static void DetectLoops(List<LogicEditorNode> nodes, CycleFound cycleNode)
		{
			for ( int i = 0; i < nodes.Count; i++ ) Reset(nodes[i].node, 0);

			// Walk numbers start at 2 because 0 marks an unvisited node and 1 marks a dead end.
			int _trace_loopVersion = 2;

			for ( int n = 0; n < nodes.Count; n++ )
			{
				Node node = nodes[n].node;

				// Nodes already reached by an earlier walk, and nodes with no outgoing links, do
				// not start a walk.
				if ( node._pathVisited != 0 || PathTracer.GetNextQuiet(node)==null )
				{
					continue;
				}

				node._pathVisited = _trace_loopVersion;
				Node prev = node;

				while (node!=null)
				{
					node = PathTracer.GetNext(node);

					if ( node != null && node.logicNode.nodeGroup != null && node.logicNode.nodeGroup.collapsed ) node = null; // jump out of cycle, shortcircuit

					if (node!=null)
					{
						node._pathPrevious = prev;

						// Reaching a node stamped by this walk, or one already placed on a loop by
						// it, closes a cycle.
						if ( node._pathVisited == _trace_loopVersion || node._loopVersion == _trace_loopVersion )
						{
							Node n1 = node, delete = null;

							// Climbs the recorded chain back to the revisited node, reporting each
							// edge and unlinking it. The first node on the way that still has
							// unexplored next links becomes the point where the walk resumes.
							while ( n1._pathPrevious != null && n1._pathPrevious != node )
							{
								cycleNode(n1._pathPrevious.logicNode, n1.logicNode);

								Node n2 = n1;
								n1 = n1._pathPrevious;
								n2._pathPrevious = null;
								n2._loopVersion = _trace_loopVersion;

								if ( delete == null )
								{
									if (PathTracer.AnyNext(n1))
									{
										delete = n1;
									}
									else
									{
										n1._pathVisited = 1; // end of line
									}
								}
							}

							if (n1._pathPrevious==node)
							{
								cycleNode(node.logicNode, n1.logicNode);
								node._loopVersion = _trace_loopVersion;
							}


							if (delete!=null)
							{
								node = delete;
							}
						}
						else
						{
							node._pathVisited = _trace_loopVersion;
						}
					}
					else
					{
						// At a dead end, nodes are marked 1 while the walk climbs back to the
						// nearest node with links left. A dead end reached from a loop node ends
						// the walk instead.
						if (prev != null && prev._loopVersion == 0)
						{
							node = prev;

							int safety = 1000;

							do
							{
								safety--;
								node._pathVisited = 1; // end of line
								node = node._pathPrevious;
							} while ( node != null && !PathTracer.AnyNext(node) && safety > 0);

							if ( node == prev ) node = null;

							if ( safety == 0 )
							{
								Debug.LogError("Loop error");
								node = null;
							}
						}
					}

					prev = node;
				}

				_trace_loopVersion++;
			}

			for ( int i = 0; i < nodes.Count; i++ ) Reset(nodes[i].node, 0);

		}

		/*
		NEw ITTERATRIVE version, much much faster than old recursive shit
	    Get each path with ending point from node
		*/

		public static void Traverse(List<LogicEditorNode> nodes, NodeFound nodeFound)
		{
			for ( int i = 0; i < nodes.Count; i++ )
			{
				if ( nodes[i].node != null ) Reset(nodes[i].node, 0);
			}

			for ( int i = 0; i < nodes.Count; i++ )
			{
				if ( nodes[i].node == null ) continue; // bug
				// Only roots start a trace. Each TraceForward call uses a new trace number, so a
				// node reachable from two roots is reported under each of them.
				if ( nodes[i].node._pathVisited == 0 && PathTracer.GetPreviousQuiet(nodes[i].node) == null )
				{
					// The root is reported here at depth 0 because TraceForward reports only the
					// nodes it reaches.
					nodeFound(nodes[i].node, 0);
					PathTracer_V2.TraceForward(nodes[i].node, null, nodeFound);
				}
			}

			// reset state
			for ( int i = 0; i < nodes.Count; i++ )
			{
				if ( nodes[i].node != null ) Reset(nodes[i].node, 0);
			}
		}
	}

	public static class PathTracer_V1
	{
		/// <summary>
		/// Pairs a node with its own cursor over prev links, keeping V1's stack of cursors apart
		/// from the Node scratch fields.
		/// </summary>
		private class PathInfo
		{
			public Node node;
			private int index;

			public PathInfo(Node node)
			{
				this.node = node;
			}

			public Node GetPrevious()
			{
				if (index == node.prev.Count) return null;
				
				return node.prev[index++];
			}

			public void Reset()
			{
				index = 0;
			}

			public static List<Node> FromDependency(List<PathInfo> path)
			{
				List<Node> nodePath = new List<Node>(path.Count);

				for (int i = 0; i < path.Count; i++)
				{
					nodePath.Add(path[i].node);
				}

				return nodePath;
			}
		}


		/*
		Maintain a record of all possible paths for easier tracing from bottom up
		Each previous node that has no indeginc connections -> new path
		Older version
	    */

		public static List<List<Node>> Trace(Node node)
		{
			// Example: A.prev=[B,C], where B and C have no prev links, gives [[A,B],[A,C]], each
			// list starting at the start node. A start node with no prev links gives an empty
			// list.
			int cycles = 1000;

			Node prev;

			List<List<Node>> paths = new List<List<Node>>();
			List<PathInfo> path = new List<PathInfo>() { new PathInfo(node) };

			while (path.Count != 0 && cycles > 0)
			{
				cycles--;

				int innercycles = 1000;
				bool pathHasEnd = false;

				while ((prev = path[path.Count - 1].GetPrevious()) != null && innercycles>0)
				{
					innercycles--;

					bool detectedLoop = false;

					// A link to a node already on the current stack would close a loop, so it is
					// skipped.
					for ( int i = path.Count -1; i >= 0; i--)
					{
						if (path[i].node == prev)
						{
							detectedLoop = true;
							break;
						}
					}

					if (detectedLoop) continue;

					path.Add(new PathInfo(prev));
					pathHasEnd = true;
				}

				if ( innercycles == 0 ) Debug.LogError("Inifinite loop error in internal path trace");

				if (pathHasEnd) paths.Add(PathInfo.FromDependency(path));

				// Popping resets the top node's cursor, so the node can be walked again if another
				// branch reaches it.
				int removeIndex = path.Count - 1;
				path[removeIndex].Reset();
				path.RemoveAt(removeIndex);
			}

			if ( cycles == 0 ) Debug.LogError("Inifinite loop error in path trace");

			return paths;
		}
	}
}
