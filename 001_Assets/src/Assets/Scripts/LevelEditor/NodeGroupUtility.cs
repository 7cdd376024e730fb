/*
 * Manages rectangular groups of logic-editor nodes: it keeps a static list of registered groups,
 * tests node positions against each group's rectangle, and offers a mode for building a new group
 * by clicking nodes. Editor events hooked in Start (node moved, drag start, drag end, popup shown
 * or hidden) drive position checks that add nodes to groups or remove them, and recolor them.
 * Collapsing a group hides its nodes behind a single group node, and expanding reverses this.
 * Groups save as their own strings joined by '@', Load rebuilds them, and InitNodeGroups then
 * assigns nodes and re-collapses groups marked collapsed. Static members reach per-scene state
 * through the instance set in Awake, so that must run first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor
{
    public class NodeGroupUtility : MonoBehaviour
    {
        [SerializeField] LogicEditorManager          manager;
        [SerializeField] Material                    areaValid;
        [SerializeField] Material                    areaInvalid;
        [SerializeField] WindowItem                  nodeArea;
        [SerializeField] LogicEditorNodePopupInspector popupInspector;
        
        /// <summary>
        /// Set in Awake; Collapse, Expand, DestroyGroup and Clear dereference it without a null
        /// check.
        /// </summary>
        private static                                          NodeGroupUtility               instance;
        /// <summary>
        /// Registered groups, shared statically. List order decides which group wins when a node
        /// lies inside several, because lookups stop at the first match.
        /// </summary>
        private static readonly List<NodeGroup>               groups = new List<NodeGroup>();
        /// <summary>
        /// Nodes pulled into the group being built because they fall inside its fitted area, as
        /// opposed to nodes clicked directly. They are tracked so they can be dropped again if the
        /// area shrinks.
        /// </summary>
        private readonly List<LogicEditorNode>       addWithinRange = new List<LogicEditorNode>();
        /// <summary>
        /// Nodes that joined a group during the current drag. They keep the group highlight until
        /// the drag ends in ProcessLeaveNode.
        /// </summary>
        private readonly List<LogicEditorNode>        newMovedNodes = new List<LogicEditorNode>();
        /// <summary>
        /// Group nodes standing in for collapsed groups, kept so Clear can take them out of the
        /// visible set.
        /// </summary>
        private readonly List<LogicEditorGroupNode>  collapsedNodes = new List<LogicEditorGroupNode>();
        
        private bool        isSelecting;
        private NodeGroup   creatingGroup;
        /// <summary>
        /// Local position of the dragged node when the drag began, used to undo a drop that lands
        /// on a group's edge or title bar.
        /// </summary>
        private Vector3     posBeforeMove;
        
        private void Awake()
        {
            instance = this;
            // Clear dereferences instance, so the assignment must come first. Passing false
            // disposes any groups still registered and cancels a pending selection.
            Clear(false);
        }
        
        private void Start()
        {
            LogicEditorNode.nodeMoved                   += ProcessNodeMovement;
            LevelEditorGestureHandler.OnSelectMovable   += SetInitialPosition;
            LevelEditorGestureHandler.OnLeaveMovable    += ProcessLeaveNode;
            popupInspector.onEnable                     += ShowGroupArea;
            popupInspector.onDisable                    += HideGroupArea;
        }
        
        private void OnDestroy()
        {
            LogicEditorNode.nodeMoved                   -= ProcessNodeMovement;
            LevelEditorGestureHandler.OnSelectMovable   -= SetInitialPosition;
            LevelEditorGestureHandler.OnLeaveMovable    -= ProcessLeaveNode;
            popupInspector.onEnable                     -= ShowGroupArea;
            popupInspector.onDisable                    -= HideGroupArea;
            
            // With true, groups are not disposed and visible nodes are not removed; only the lists
            // are emptied.
            Clear(gameExitCode:true);
        }
        
        /// <summary>
        /// Runs when the node popup opens. For a group node, it draws the group's rectangle and
        /// switches to the invalid material if any node outside the group lies inside it. Expand
        /// refuses to run while that material is shown.
        /// </summary>
        private void ShowGroupArea()
        {
            LogicEditorGroupNode node = LogicEditorManager.CurrentNode as LogicEditorGroupNode;
            if (node == null)
            {
                HideGroupArea();
                return;
            }
            
            nodeArea.objects[0].transform.localScale = node.nodeGroup.GetSize();
            nodeArea.transform.localPosition = node.nodeGroup.GetPosition();
            nodeArea.objects[0].GetComponent<MUI_setup_SliceCorners>().Calculate();
            nodeArea.renderers[0].sharedMaterial = areaValid;
            
            nodeArea.gameObject.SetActive(true);
            
            foreach (LogicEditorNode other in LogicEditorManager.GetNodes())
            {
                if (other.nodeGroup == node.nodeGroup) continue;
                // A margin of 0 tests the full rectangle. Collapsed groups are not skipped,
                // because the group shown here is normally collapsed.
                if (!IsWithinGroupRange(other, node.nodeGroup, 0f, false)) continue;
                nodeArea.renderers[0].sharedMaterial = areaInvalid;
                break;
            }
        }
        
        private void HideGroupArea()
        {
            nodeArea.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only Action and Condition nodes swap selection materials; other node types keep their
        /// own.
        /// </summary>
        private static bool CanChangeMaterial(LogicEditorNode node)
        {
            return node.type == LogicEditorNode.Type.Action || node.type == LogicEditorNode.Type.Condition;
        }

        private static void SetMaterial(LogicEditorNode node, LogicNodeDrawer.SelectType type)
        {
            if (!CanChangeMaterial(node)) return;
            
            node.renderer.sharedMaterial = LogicNodeDrawer.GetSelectionMaterial(type);
        }

        /// <summary>
        /// Click handler while a group is being built, and it works as a toggle. Group nodes, nodes
        /// of other groups and auto-added nodes are ignored. Clicking a member removes it and
        /// refits the area; if the node still lies inside the smaller area, it is added back.
        /// </summary>
        private void SelectNodeToAdd(LogicEditorNode node)
        {
            if (node is LogicEditorGroupNode) return;
            if (node.nodeGroup != null && node.nodeGroup != creatingGroup) return;
            if (addWithinRange.Contains(node)) return;
            
            bool added = false;
            if (node.nodeGroup == creatingGroup)
            {
                SetMaterial(node, LogicNodeDrawer.SelectType.Default);
                creatingGroup.Remove(node);
            }
            else
            {
                SetMaterial(node, LogicNodeDrawer.SelectType.Group);
                creatingGroup.Add(node);
                added = true;
            }
            // Refit before any range test, so the tests below see the area after this add or
            // remove.
            creatingGroup.FitSize();

            if (added)
            {
                // A larger area can now cover more free nodes.
                AddRangedNodes();
                return;
            }
            
            RemoveRangedNodes();
            // A removed node that still sits inside the refitted rectangle is put back, so a node
            // can only be removed by clicking if it lies outside.
            if (IsWithinGroupRange(node, creatingGroup))
            {
                SetMaterial(node, LogicNodeDrawer.SelectType.Group);
                creatingGroup.Add(node);
            }
        }

        private void RemoveRangedNodes()
        {
            // Walks backwards because entries are removed by index during the loop.
            for (int i = addWithinRange.Count - 1; i >= 0; i--)
            {
                LogicEditorNode node = addWithinRange[i];
                if (IsWithinGroupRange(node, creatingGroup)) continue;
                
                SetMaterial(node, LogicNodeDrawer.SelectType.Default);
                addWithinRange.RemoveAt(i);
                creatingGroup.Remove(node);
                node.nodeGroup = null;
            }
        }

        /// <summary>
        /// Only active nodes with no group are considered. The area is not refitted here, so nodes
        /// added this way do not widen the search in the same pass.
        /// </summary>
        private void AddRangedNodes()
        {
            foreach (LogicEditorNode node in LogicEditorManager.GetNodes())
            {
                if (!node.gameObject.activeSelf) continue;
                if (node.nodeGroup == creatingGroup) continue;
                if (node.nodeGroup != null) continue;
                if (!IsWithinGroupRange(node, creatingGroup)) continue;
                
                SetMaterial(node, LogicNodeDrawer.SelectType.Group);
                addWithinRange.Add(node);
                creatingGroup.Add(node);
            }
        }
        
        /// <summary>
        /// Called on each move. A grouped node that leaves its group's range is dropped from the
        /// group, and an ungrouped node joins the first registered group whose range contains it.
        /// </summary>
        private void ProcessNodeMovement(LogicEditorNode node, Unity.Mathematics.float3 pos)
        {
            if (node.nodeGroup != null)
            {
                if (IsWithinGroupRange(node, node.nodeGroup)) return;

                if (newMovedNodes.Contains(node))
                    newMovedNodes.Remove(node);
                
                node.nodeGroup.Remove(node);
                SetMaterial(node, LogicNodeDrawer.SelectType.Default);
                return;
            }
            
            FindNodeGroup(node);
        }

        private void SetInitialPosition(IMovable e)
        {
            if (e is LogicEditorNode node) 
                posBeforeMove = node.transform.localPosition;
        }

        /// <summary>
        /// At drag end, a drop on the edge band or title bar of any expanded group is undone. The
        /// node returns to posBeforeMove and the group drawer shifts nodes by the same offset.
        /// Nodes that joined during the drag then lose their highlight.
        /// </summary>
        private void ProcessLeaveNode(IMovable e)
        {
            if (e is LogicEditorNode node)
            {
                Vector3 pos = node.transform.localPosition;
                foreach (NodeGroup group in groups)
                {
                    if (group.collapsed) continue;
                    if (!IsOnEdge(pos, group) && !IsOnBar(pos, group)) continue;
                    
                    // Start minus end; a node dragged from (0,0) to (3,1) gives (-3,-1).
                    Vector3 dif = posBeforeMove - node.transform.localPosition;
                    node.OnMove(posBeforeMove);
                    NodeGroupDrawer.DrawerRef.MoveGroupNodes(dif);
                    NodeGroupDrawer.DrawerRef.UpdateNodesOnLeave(node);
                    break;
                }
            }
            
            foreach (LogicEditorNode movedNode in newMovedNodes) 
                SetMaterial(movedNode, LogicNodeDrawer.SelectType.Default);
            newMovedNodes.Clear();
        }

        /// <summary>
        /// First match in list order wins; the node is also remembered so ProcessLeaveNode can
        /// clear its highlight.
        /// </summary>
        private void FindNodeGroup(LogicEditorNode node)
        {
            foreach (NodeGroup group in groups)
            {
                if (!IsWithinGroupRange(node, group)) continue;
                
                SetMaterial(node, LogicNodeDrawer.SelectType.Group);
                group.Add(node);
                newMovedNodes.Add(node);
                return;
            }
        }

        /// <summary>
        /// Same lookup as FindNodeGroup, but without changing materials or tracking the node.
        /// </summary>
        public static void CheckNodeWithinGroup(LogicEditorNode node)
        {
            foreach (NodeGroup group in groups)
            {
                if (!IsWithinGroupRange(node, group)) continue;
                group.Add(node);
                return;
            }
        }

        /// <summary>
        /// Resyncs a group with its rectangle, typically after it moved or was resized. Free nodes
        /// inside are added, members now outside are removed, and nodes of other groups are left
        /// alone.
        /// </summary>
        public static void ProcessRangeSelection(NodeGroup group)
        {
            foreach (LogicEditorNode node in LogicEditorManager.GetNodes())
            {
                if (IsWithinGroupRange(node, group))
                {
                    if (node.nodeGroup == null && node.nodeGroup != group)
                    {
                        SetMaterial(node, LogicNodeDrawer.SelectType.Group);
                        group.Add(node);                        
                    }
                    continue;
                }

                if (node.nodeGroup != group) continue;
                SetMaterial(node, LogicNodeDrawer.SelectType.Default);
                group.Remove(node);                    
            }
        }

        /// <summary>
        /// A band straddling the border. -2.475 scales to -0.61875 and widens the rectangle; +2.475
        /// shrinks it by the same amount. For a width of 10 centred at x 0, x must fall between
        /// 4.38125 and 5.61875 from the centre on either side.
        /// </summary>
        public static bool IsOnEdge(Vector3 pos, NodeGroup group)
        {
            return IsWithinGroupRange(pos, group, -2.475f) && !IsWithinGroupRange(pos, group, 2.475f);
        }

        public static bool IsOnBar(Vector3 pos, NodeGroup group)
        {
            // The same band test as IsWithinGroupRange, applied to a strip centred on the top edge
            // with half-height 0.4.
            bool IsOnBar(float m)
            {
                Vector3 p = group.GetPosition();
                Vector2 q = group.GetSize();
                m *= 0.25f;
                // Halves the size, turning it into half-extents around the centre.
                q.x -= q.x * 0.5f; 
                q.y -= q.y * 0.5f;
                p.y += q.y;
                q.y = 0.4f;
                q.x -= m;
                q.y -= m;

                // Example: height 6 at y 0 puts the strip centre at y 3. With m = -0.61875, the
                // outer strip spans y 1.98125 to 4.01875.
                return pos.x > p.x - q.x && pos.x < p.x + q.x &&
                       pos.y > p.y - q.y && pos.y < p.y + q.y;
            }
            
            return IsOnBar(-2.475f) && !IsOnBar(2.475f);
        }
        
        public static bool IsWithinGroupRange(LogicEditorNode node, NodeGroup group, float margin = 2.75f, bool checkWithinCollapsed = true)
        {
            Transform trans = node.transform;
            return IsWithinGroupRange(trans.localPosition, group, margin, checkWithinCollapsed);
        }
        
        /// <summary>
        /// The margin is scaled by 0.25 and subtracted from each half-extent, so a positive margin
        /// shrinks the rectangle. Example: size (8,4) with the default 2.75 gives half-extents
        /// 3.3125 by 1.3125. Comparisons are strict, z is ignored, and a collapsed group matches
        /// nothing unless checkWithinCollapsed is false.
        /// </summary>
        public static bool IsWithinGroupRange(Vector3 q, NodeGroup group, float margin = 2.75f, bool checkWithinCollapsed = true)
        {
            if (checkWithinCollapsed && group.collapsed) return false;
            
            Vector3 p = group.GetPosition();
            Vector2 s = group.GetSize();

            margin *= 0.25f;
            s.x -= s.x * 0.5f;
            s.y -= s.y * 0.5f;
            s.x -= margin;
            s.y -= margin;
            
            return q.x > p.x - s.x && q.x < p.x + s.x &&
                   q.y > p.y - s.y && q.y < p.y + s.y;
        }
        
        public static void SelectGroup(NodeGroup group)
        {
            foreach (LogicEditorNode node in group.nodes) 
                SetMaterial(node, LogicNodeDrawer.SelectType.Group);
        }

        public static void RemoveGroupSelection(NodeGroup group)
        {
            foreach (LogicEditorNode node in group.nodes) 
                SetMaterial(node, LogicNodeDrawer.SelectType.Default);
        }

        /// <summary>
        /// Enters group-building mode and is ignored while already selecting. Normal node selection
        /// is disabled so clicks reach SelectNodeToAdd. The new group stays unregistered until
        /// DoneSelection.
        /// </summary>
        public void CreateGroup()
        {
            if (isSelecting) return;
            LevelEditorGestureHandler.OnSelect += SelectNodeToAdd;
            manager.DisableNodeSelection();
            creatingGroup = Create(register:false);
            isSelecting = true;
        }
        
        /// <summary>
        /// Takes a group from the pool, starting inactive, and titles it with the translated label
        /// plus the registered count plus one. An unregistered group being built therefore gets the
        /// next number.
        /// </summary>
        public static NodeGroup Create(bool register = true)
        {
            NodeGroup group = LogicEditorGroupPool.Get();
            group.gameObject.SetActive(false);
            group.SetTitle(Trl.Get("tGroup") + " " + (groups.Count + 1));

            if (register) groups.Add(group);
            return group;
        }

        /// <summary>
        /// Unregisters and disposes the group; member nodes are not removed.
        /// </summary>
        public static void RemoveGroup(NodeGroup group)
        {
            groups.Remove(group);
            group.Dispose();
        }

        public void DoneSelection()
        {
            // Must run before DisableSelection, which clears addWithinRange.
            foreach (LogicEditorNode node in addWithinRange)
            {
                creatingGroup.Add(node);
            }
            
            DisableSelection();
            groups.Add(creatingGroup);
            creatingGroup = null;
            LogicEditorManager.AlterChange();
        }

        /// <summary>
        /// Shared by DoneSelection and CancelSelection. It unhooks the click handler, restores node
        /// selection and resets the materials of members and auto-added nodes.
        /// </summary>
        private void DisableSelection()
        {
            LevelEditorGestureHandler.OnSelect -= SelectNodeToAdd;
            manager.EnableNodeSelection();
            isSelecting = false;
            
            if (creatingGroup != null)
            {
                foreach (LogicEditorNode node in creatingGroup.nodes)
                {
                    SetMaterial(node, LogicNodeDrawer.SelectType.Default);
                }                
            }
            
            foreach (LogicEditorNode node in addWithinRange) 
                SetMaterial(node, LogicNodeDrawer.SelectType.Default);
            addWithinRange.Clear();
        }
        
        /// <summary>
        /// Also called from Clear when no selection is active; removing a handler that was never
        /// added is a no-op for C# events. The unregistered group is disposed here, because only
        /// DoneSelection registers it.
        /// </summary>
        public void CancelSelection()
        {
            DisableSelection();
            
            if (creatingGroup != null)
            {
                creatingGroup.Dispose();
                creatingGroup = null;                
            }
        }

        /// <summary>
        /// Hides the group and its nodes, then creates a group node at the group's position with z
        /// zeroed and snapped to a grid step of 1. Its id is set to -1.
        /// </summary>
        public static void Collapse(NodeGroup group)
        {
            group.collapsed = true;
            group.gameObject.SetActive(false);
            foreach (LogicEditorNode node in group.nodes) 
                node.ToggleVisibility(toggle:false);

            Unity.Mathematics.float3 pos = group.GetPosition();
            pos.z = 0;
            LogicEditorGroupNode groupNode = (LogicEditorGroupNode)instance.manager.drawer.CreateNode
                (LogicEditorNode.Type.Group, SnapToGrid.Snap(pos, 1));
            groupNode.nodeGroup = group;
            groupNode.id = -1;
            groupNode.UpdateTitle();
            
            group.editorNode = groupNode;
            instance.collapsedNodes.Add(group.editorNode);
            NodeGroupDrawer.CollapseGroupNodes(group, instance.manager.drawer.data);
            LogicEditorManager.UpdateNodePopup(group.editorNode);
        }

        public static void Expand(NodeGroup group)
        {
            // The invalid material is set by ShowGroupArea when another node overlaps the group's
            // rectangle, so expanding is refused in that case.
            if (instance.nodeArea.renderers[0].sharedMaterial == instance.areaInvalid) return;
            group.collapsed = false;
            group.gameObject.SetActive(true);
            foreach (LogicEditorNode node in group.nodes) 
                node.ToggleVisibility(toggle:true);

            instance.collapsedNodes.Remove(group.editorNode);
            LogicEditorManager.RemoveVisibleNode(group.editorNode);
            NodeGroupDrawer.ExpandGroupNodes(group, instance.manager.drawer.data);
            LogicNodeDrawer.RecolorEdges();
            LogicEditorManager.UpdateNodePopup(null);
        }

        /// <summary>
        /// Deletes every member node, with notes going through RemoveEditorNote, walking from the
        /// end and skipping null entries. After that it unregisters and disposes the group.
        /// </summary>
        public static void DestroyGroup(NodeGroup group)
        {
            for (int i = group.nodes.Count - 1; i >= 0; i--)
            {
                if (group.nodes[i] == null) continue;
                if (group.nodes[i] is LogicEditorNoteNode note)
                    LogicEditorManager.RemoveEditorNote(note);
                else LogicEditorManager.RemoveNode(group.nodes[i]);
            }

            if (group.editorNode != null) 
                instance.collapsedNodes.Remove(group.editorNode);
            
            group.Dispose();
            groups.Remove(group);
        }

        /// <summary>
        /// gameExitCode true skips disposing groups and removing group nodes from view, but the
        /// lists are still emptied and any selection is cancelled. Needs instance to be set.
        /// </summary>
        public static void Clear(bool gameExitCode = false)
        {
            if (!gameExitCode)
            {
                foreach (NodeGroup group in groups) group.Dispose();
            }
            
            groups.Clear();

            if (LogicEditorManager.IsValid() && !gameExitCode)
            {
                foreach (LogicEditorGroupNode node in instance.collapsedNodes) 
                    LogicEditorManager.RemoveVisibleNode(node);
            }
            
            instance.collapsedNodes.Clear();
            instance.addWithinRange.Clear();
            instance.newMovedNodes.Clear();
            instance.CancelSelection();
        }

        /// <summary>
        /// Joins each group's save string with '@' and drops the trailing separator, e.g. "A@B@"
        /// becomes "A@B"; with no groups the result is empty. Group save strings must not contain
        /// '@', or Load will split them apart.
        /// </summary>
        public static string GetSave()
        {
            string data = "";
            foreach (NodeGroup group in groups) data += group.GetSave() + '@';
            if (data.Length > 0) data = data.Substring(0, data.Length - 1);
            return data;
        }

        /// <summary>
        /// Clears first, then creates one pooled group per '@' piece. Collapsed groups stay
        /// inactive. Nodes are not assigned here; InitNodeGroups does that.
        /// </summary>
        public static void Load(string save)
        {
            Clear();
            if (string.IsNullOrEmpty(save)) return;
            string[] nodeGroups = save.Split('@');

            for (int i = 0; i < nodeGroups.Length; i++)
            {
                NodeGroup group = LogicEditorGroupPool.Get();
                group.Load(nodeGroups[i]);
                groups.Add(group);
                if (!group.collapsed) group.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Collapsed groups are included in the range test so they gather their nodes before
        /// CollapseLoadedGroups hides them. Each node joins at most one group, the first match.
        /// </summary>
        public static void InitNodeGroups()
        {
            foreach (LogicEditorNode node in LogicEditorManager.GetNodes())
            {
                foreach (NodeGroup group in groups)
                {
                    if (!IsWithinGroupRange(node, group, checkWithinCollapsed:false)) continue;
                    group.Add(node);
                    break;
                }
            }
            CollapseLoadedGroups();
        }

        /// <summary>
        /// Runs Collapse on groups loaded as collapsed, creating their group nodes.
        /// </summary>
        private static void CollapseLoadedGroups()
        {
            foreach (NodeGroup group in groups)
            {
                if (!group.collapsed) continue;
                Collapse(group);
            }
        }
    }
}
