using UnityEngine;

namespace LevelEditor
{
    // Title bar of a node group: dragging it moves the group, letting go snaps it to the grid.
    public class NodeGroupBar : MUI_Movable
    {
        [SerializeField] private NodeGroup group = null;

        public override void OnBeginMove()
        {
            MUI_Scroll.Locked = true;
            NodeGroupUtility.SelectGroup(group);
        }

        public override void OnDrag(Vector2 drag)
        {
            if (drag.sqrMagnitude == 0f)
            {
                return;
            }

            group.BarMoved(LogicEditorManager.MultiplyDrag(drag));
        }

        public override void OnLeave()
        {
            MUI_Scroll.Locked = false;
            group.SnapBar();
            NodeGroupUtility.RemoveGroupSelection(group);
        }
    }
}
