/*
 * Puts a hover-and-drag handle over the visible logic node under the mouse, so the user can drag a
 * connection out of that node. Each idle frame, Update finds the hovered node and moves the handle
 * and its hoverArea onto it. While a drag, a gesture or a visible window is active, it hides the
 * hover area instead. OnBeginMove, OnDrag and OnLeave form one drag cycle around the shared
 * LogicNodeDrawer.DragMoveAreaNode: begin shows lines to it and locks scrolling, drag moves it
 * with the pointer, and leave restores state and connects to the cap or node the pointer was
 * released over. StartConnect runs the same cycle for a given node.
 */
using UnityEngine;

namespace LevelEditor
{
    public class LogicEditorNodeDragArea : MUI_Movable
    {
        /// <summary>
        /// Highlight shown while a node is hovered and no drag, gesture or visible window is
        /// active.
        /// </summary>
        [SerializeField] private GameObject hoverArea;
        
        /// <summary>
        /// Node the drag starts from, set by Update through Find or by StartConnect; every drag
        /// callback returns early while it is null.
        /// </summary>
        private LogicEditorNode node;	
        /// <summary>
        /// Node the handle was last placed on, so Update moves the handle only when the hovered
        /// node changes.
        /// </summary>
        private LogicEditorNode lastNode;

        private bool dragging;
        /// <summary>
        /// Find tests the mouse against these boxes in each node's local space, so this handle's
        /// colliders define the hover region of every node.
        /// </summary>
        private BoxCollider[] boxes;

        private void Awake()
        {
            boxes = GetComponents<BoxCollider>();
        }

        public override void OnBeginMove()
        {            
            if (node == null)
            {
                return;
            }
            
            try
            {
                // Dialogue question nodes cannot start a drag; throwing reuses the catch below for
                // the localized message, and nothing after this runs, so dragging stays false.
                if (node.LogicRef is A_Dialoque_Question)
                {
                    throw new LogicNodeDrawer.ConnectionException("tNodeExceptionDialogQuestion");
                }

                // Lines are shown to the drag node before collider updates pause and caps mode
                // starts; OnLeave undoes all three.
                LogicNodeDrawer.VisibleConnectNodes(node, LogicNodeDrawer.DragMoveAreaNode);
                LogicNodeDrawer.DisableColliderUpdate(true);
                LogicNodeDrawer.SetCapsAddMode(true);
                    
                dragging = true;
                MUI_Scroll.Locked = true;
                // The drag node starts where the press began, and OnDrag then adds each delta to
                // that position.
                LogicNodeDrawer.DragMoveAreaNode.transform.localPosition = LogicEditorManager.CalculatePosition(MUI_Input.dragStart);
            }
            catch (LogicNodeDrawer.ConnectionException ex)
            {
                LevelEditorAlert.ShowMessage(Trl.Get(ex.description));
            }
        }

        public override void OnDrag(Vector2 drag)
        {
            if (node == null)
            {
                return;
            }
            
            // Deltas are scaled by MultiplyDrag, then the lines and line-maker data are refreshed
            // so the preview follows the pointer each frame.
            LogicNodeDrawer.DragMoveAreaNode.transform.localPosition += (Vector3)LogicEditorManager.MultiplyDrag(drag);
            LogicNodeDrawer.UpdateLinesToNode(LogicNodeDrawer.DragMoveAreaNode);
            LogicNodeDrawer.UpdateLineMakerData();
            LogicEditorManager.UpdateNodePopup(null);
        }

        public override void OnLeave()
        {
            if (node == null)
            {
                return;
            }

            // State is restored before any connection attempt, so a failed or skipped connect
            // still leaves scrolling unlocked and caps mode off.
            dragging = false;
            MUI_Scroll.Locked = false;

            LogicNodeDrawer.SetCapsAddMode(false);
            LogicNodeDrawer.BreakVisibleConnections(LogicNodeDrawer.DragMoveAreaNode);
            LogicNodeDrawer.DisableColliderUpdate(false);
            LogicEditorManager.UpdateNodePopup(null);
            
            // Released over no MUI object: the drag ends without a connection.
            if (MUI_Input.lastUpMUIObject == null)
            {
                return;
            }
            
            try
            {
                // Dropping on a cap connects by its hit index; only this path calls AlterChange
                // here.
                if (LogicNodeDrawer.IsCapsObject(MUI_Input.lastUpMUIObject))
                {
                    LogicNodeDrawer.CapNodeConnect(node, MUI_Input.hitIndexMUI);
                    LogicEditorManager.AlterChange();
                    return;
                }

                LogicEditorNode node2 = MUI_Input.lastUpMUIObject.GetComponent<LogicEditorNode>();
                if (node2 == null)
                {
                    return;
                }

                // Dropping a node onto itself (same id) does nothing.
                if (node2.id == node.id)
                {
                    return;
                }
                
                LogicEditorManager.ConnectNodes(node, node2);
            }
            catch (LogicNodeDrawer.ConnectionException ex)
            {
                LevelEditorAlert.ShowMessage(Trl.Get(ex.description));
            }
        }
        
        public bool IsDragging()
        {
            return dragging;
        }

        private LogicEditorNode Find()
        {
            // A MUI hit on any object other than this handle means something else is in front, so
            // no node counts as hovered; a miss or a hit on this handle goes on to the box test.
            if (Physics.Raycast(MUI_Input.GetCamera().ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 100f, MUI_Input.GetMUIlayerMask()) && hit.collider.gameObject != gameObject)
            {
                return null;
            }

            Vector3 mousePos = MUI_Input.GetCamera().ScreenToWorldPoint(Input.mousePosition);
            var nodes = LogicEditorManager.GetNodes();
            // Walks the list from the end, so where nodes overlap the later node in the list wins.
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                if (!nodes[i].IsVisible || !LogicEditorNodeHelper.IsLogicNode(nodes[i]))
                {
                    continue;
                }
                
                Vector3 p = nodes[i].transform.InverseTransformPoint(mousePos);
                foreach (var box in boxes)
                {
                    // Strict bounds, z ignored: for a box with centre (0,0) and size (2,1), local
                    // point (0.9,0.4) is inside, while (1,0) on the edge and (1.1,0) are outside.
                    if (p.x > box.center.x - box.size.x/2f && p.x < box.center.x + box.size.x/2f
                        && p.y > box.center.y - box.size.y/2f && p.y < box.center.y + box.size.y/2f)
                    {
                        return nodes[i];
                    }
                }
            }
            
            return null;
        }

        public void StartConnect(LogicEditorNode _node)
        {
            node = _node;
            // Becoming the input's movable routes the following OnDrag and OnLeave calls here.
            MUI_Input.movable = this;
            OnBeginMove();
        }
        
        private void Update()
        {
            // && binds tighter than ||, so the window test is Window.Active != null &&
            // Window.Active.IsVisible.
            if (dragging || LevelEditorGestureHandler.CurrentMovable != null || Window.Active != null && Window.Active.IsVisible)
            {
                if (hoverArea.activeSelf)
                {
                    hoverArea.SetActive(false);
                }
                return;
            }
        
            node = Find();

            // If nothing is hovered but hoverArea is already hidden, control falls through and
            // lastNode simply becomes null below.
            if (node == null && hoverArea.activeSelf)
            {
                hoverArea.SetActive(false);
                lastNode = null;
                return;
            }
                
            if (node != lastNode)
            {
                lastNode = node;
                if (node != null)
                {
                    Vector3 pos = node.transform.localPosition;
                    // Takes the node's x and y but keeps this handle's own z.
                    pos.z = transform.localPosition.z;
                    transform.localPosition = pos;
                    hoverArea.SetActive(true);
                }
            }
        }
    }
}
