/*
 * Makes a drag handle for one corner of a NodeGroup. A drag is scaled, clamped so neither axis of
 * the frame goes below 2.7225, and applied to this corner; the group then refits its frame from
 * all four corners, and range selection is recomputed. On release the corner is snapped to the
 * grid through the same path, and the change is reported. The bounds field gives this corner's
 * direction on each axis from the frame centre.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LevelEditor
{
    public class NodeGroupCorner : MUI_Movable
    {
        [SerializeField] private NodeGroup group = null;
        [SerializeField] private Rigidbody rb = null;

        public Vector2 bounds;
        public override void OnDrag(Vector2 drag)
        {
            if(drag.sqrMagnitude == 0f)
            {
                return;
            }

            FitSize(LogicEditorManager.MultiplyDrag(drag));

            NodeGroupUtility.ProcessRangeSelection(group);
        }

        public override void OnBeginMove()
        {
            // Scrolling is locked while the handle is held so the view does not pan with the drag.
            MUI_Scroll.Locked = true;
            NodeGroupUtility.SelectGroup(group);
        }

        public override void OnLeave()
        {
            //apply grid
            MUI_Scroll.Locked = false;

            // A zero delta does work only when the frame is already below the minimum size,
            // because the clamp then turns it into an outward push.
            FitSize(Vector3.zero);
            // The corner's parent-space position is snapped, and the offset goes through the same
            // clamped resize.
            var p = group.GetChildPosition(transform.localPosition);
            var delta = SnapToGrid.Snap(p) - p;
            FitSize(delta);

            NodeGroupUtility.ProcessRangeSelection(group);

            NodeGroupUtility.RemoveGroupSelection(group);

            LogicEditorManager.AlterChange();
        }

        /// <summary>
        /// When a move would shrink an axis below 2.7225, that axis's delta becomes the distance to
        /// 2.7225 times the direction. Example: size 3, delta -1, direction 1 gives 2, so the delta
        /// becomes +0.7225.
        /// </summary>
        private void FitSize(Vector3 delta)
        {
            delta.z = 0f;

            var s = group.GetSize();
            if ((s.x + (delta.x * bounds.x)) < 2.7225f)
            {
                delta.x = math.distance(s.x + (delta.x * bounds.x), 2.7225f) * bounds.x;
            }
            if((s.y + (delta.y * bounds.y)) < 2.7225f)
            {
                delta.y = math.distance(s.y + (delta.y * bounds.y), 2.7225f) * bounds.y;
            }

            if (delta.x == 0f && delta.y == 0f)
            {
                return;
            }

            SetPosition(transform.localPosition + delta);

            // Moving in the positive direction picks the larger of the two corners on that side,
            // otherwise the smaller. The moved corner therefore decides the edge whether it grows
            // or shrinks.
            var fitFuncX = delta.x > 0f ? new NodeGroup.CornerFitFunc(math.max) : new NodeGroup.CornerFitFunc(math.min);
            var fitFuncY = delta.y > 0f ? new NodeGroup.CornerFitFunc(math.max) : new NodeGroup.CornerFitFunc(math.min);
            group.FitCornerSize(fitFuncX, fitFuncY);
        }
        
        public void SetPosition(Vector3 pos)
        {
            transform.localPosition = pos;
        }
    }
}
