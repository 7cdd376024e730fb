/*
 * Rewires drawn edges when a NodeGroup collapses or expands. Collapsing hides every edge touching
 * a grouped logic node and redraws edges that cross the group boundary with the inner end replaced
 * by the group's editorNode. Expanding redraws edges from each node's next and prev links, and
 * sends any end lying in another collapsed group to that group's editorNode. Both methods suspend
 * collider updates around the work, then refresh line-maker data; DrawerRef must be set first.
 */
using System;
using UnityEngine;

namespace LevelEditor
{
    public static class NodeGroupDrawer
    {
        public static LogicNodeDrawer DrawerRef { get; set; }

        public static void CollapseGroupNodes(NodeGroup group, LogicNodeDrawer.Data data)
        {
            LogicNodeDrawer.DisableColliderUpdate(true);

            foreach (var node in group.nodes)
            {
                if(!LogicEditorNodeHelper.IsLogicNode(node))
                {
                    continue;
                }
                var edgeIds = data.nodeEdges[node];
                // Walks the list from the end, which keeps indexes valid if an entry is removed
                // during the loop.
                for (int i = edgeIds.Count - 1; i >= 0; --i)
                {
                    var edgeId = edgeIds[i];
                    var edge = data.edgeIdToEdge[edgeId];
                    var nodeInEdge = edge.from == node ? edge.to : edge.from;
                    DrawerRef.HideEdge(edge);
                    // Edges inside the group stay hidden. A crossing edge keeps its direction; for
                    // example, A→X with only A grouped becomes editorNode→X.
                    if (!group.nodes.Contains(nodeInEdge))
                    {
                        var c1 = edge.from;
                        var c2 = edge.to;
                        if(c1 == node)
                        {
                            c1 = group.editorNode;
                        }
                        else if(c2 == node)
                        {
                            c2 = group.editorNode;
                        }
                        DrawerRef.ConnectNodes(c1, c2);
                    }
                }
            }

            LogicNodeDrawer.DisableColliderUpdate(false);
            LogicNodeDrawer.UpdateLineMakerData();
        }

        public static void ExpandGroupNodes(NodeGroup group, LogicNodeDrawer.Data data)
        {
            LogicNodeDrawer.DisableColliderUpdate(true);

            foreach (var node in group.nodes)
            {
                if (!LogicEditorNodeHelper.IsLogicNode(node))
                {
                    continue;
                }
                var next = node.node.next;
                var prev = node.node.prev;
                // Outgoing links are drawn whatever the target's group, so edges inside this group
                // are drawn here once.
                for(int i = next.Count - 1; i >= 0; --i)
                {
                    var n2 = next[i].logicNode;
                    if(n2.nodeGroup != null && n2.nodeGroup.collapsed)
                    {
                        n2 = n2.nodeGroup.editorNode;
                    }
                    DrawerRef.ConnectNodes(node, n2);
                }
                for (int i = prev.Count - 1; i >= 0; --i)
                {
                    // Incoming links are drawn only from outside the group, because inner edges
                    // were already drawn from their source's next list.
                    if (!group.nodes.Contains(prev[i].logicNode))
                    {
                        var n2 = prev[i].logicNode;
                        if (n2.nodeGroup != null && n2.nodeGroup.collapsed)
                        {
                            n2 = n2.nodeGroup.editorNode;
                        }
                        DrawerRef.ConnectNodes(n2, node);
                    }
                }
            }

            LogicNodeDrawer.DisableColliderUpdate(false);
            LogicNodeDrawer.UpdateLineMakerData();
        }
    }
}
