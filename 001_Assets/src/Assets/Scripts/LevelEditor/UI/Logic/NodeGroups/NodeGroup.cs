/*
 * Draws a rectangular frame in the logic editor around a set of LogicEditorNode objects, with a
 * title bar, settings and collapse buttons, and four draggable corner handles. Group membership is
 * held twice, in the nodes list and in each node's nodeGroup field; Add, Remove and Dispose keep
 * the two in step. The frame's geometry lives in the cached selfPosition and rectSize. FitSize
 * derives that geometry from the node positions, FitCornerSize rebuilds it from the corner
 * handles, and BarMoved shifts the frame and every member node together. GetSave and Load
 * round-trip the position, size, title and collapsed flag as one delimited string.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace LevelEditor
{
    public class NodeGroup : MonoBehaviour, IDisposable
    {
        [SerializeField] private MUI_update_SliceCornersNoAlloc slicer = null;
        [SerializeField] private MUI_update_SliceCornersNoAlloc barSlicer = null;
        [SerializeField] private TextMesh label = null;
        [SerializeField] private Transform bkg = null;
        [SerializeField] private Transform bkgBar = null;
        [SerializeField] private Transform barHolder = null;
        [SerializeField] private Transform btnSettings = null;
        [SerializeField] private Transform btnCollapse = null;
        [SerializeField] private NodeGroupBar bar = null;
        [SerializeField] private NodeGroupCorner ulc = null;
        [SerializeField] private NodeGroupCorner urc = null;
        [SerializeField] private NodeGroupCorner brc = null;
        [SerializeField] private NodeGroupCorner blc = null;

        public bool alive;
        public readonly List<LogicEditorNode> nodes = new List<LogicEditorNode>();
        public bool collapsed;
        public LogicEditorGroupNode editorNode;

        public const float nodeMargin = 2.75f;
        /// <summary>
        /// Distance between each corner handle and the frame edge; AdjustCorners subtracts it and
        /// FitCornerSize adds it back, so a handle's position maps to the outer edge.
        /// </summary>
        private const float cornerMargin = 0.55f;

        public string groupName;

        /// <summary>
        /// Cached copies of the frame's size and local position; geometry code reads these instead
        /// of the transform, so they change only through SetSize and SetPosition.
        /// </summary>
        private Vector2 rectSize;
        private Vector3 selfPosition;

        /// <summary>
        /// Shifts the frame and its nodes, then redraws the lines attached to each moved node
        /// before refreshing the shared line-maker data.
        /// </summary>
        public void BarMoved(Vector2 drag)
        {
            Move(drag);
            for (int i = 0; i < nodes.Count; ++i)
            {
                LogicNodeDrawer.UpdateLinesToNode(nodes[i]);
            }
            LogicNodeDrawer.UpdateLineMakerData();
        }

        /// <summary>
        /// Snaps the upper-left corner's parent-space position to the grid and moves the whole
        /// group by that offset, so member nodes keep their positions relative to the frame.
        /// </summary>
        public void SnapBar()
        {
            var p = GetChildPosition(ulc.transform.localPosition);
            var delta = SnapToGrid.Snap(p) - p;
            BarMoved(delta);

            LogicEditorManager.AlterChange();
        }

        public void Move(Vector3 delta)
        {
            // Depth is dropped so nodes keep their own z, and the frame keeps the fixed depth that
            // SetPosition applies.
            delta.z = 0f;

            foreach (var node in nodes)
            {
                node.transform.localPosition += delta;
            }
            SetPosition(selfPosition + delta);

            LogicEditorManager.UpdateNodePopup(null);
        }

        /// <summary>
        /// Converts a group-local position to parent space by adding the frame position only;
        /// rotation and scale are not applied. SetChildPosition is the inverse.
        /// </summary>
        public Vector3 GetChildPosition(Vector3 pos)
        {
            return selfPosition + pos;
        }

        public Vector3 SetChildPosition(Vector3 pos)
        {
            return pos - selfPosition;
        }

        private void UpdateText()
        {
            // A null or empty name hides the label instead of showing blank text.
            if(string.IsNullOrEmpty(groupName))
            {
                label.gameObject.SetActive(false);
                return;
            }

            label.text = groupName;
            label.gameObject.SetActive(true);
        }

        public void SetTitle(string text)
        {
            groupName = text;
            UpdateText();
        }

        public void FitSize()
        {
            // An empty group hides itself; CalculateNodesBounds reads nodes[0], so it must not run
            // on an empty list.
            if (nodes.Count == 0)
            {
                gameObject.SetActive(false);
                return;
            }

            var b = CalculateNodesBounds();
            FitToBounds(b);

            gameObject.SetActive(true);
        }

        private void FitToBounds(Bounds bounds)
        {
            SetPosition(bounds.center);
            SetSize(bounds.size);
        }

        public delegate float CornerFitFunc(float a, float b);
        /// <summary>
        /// Rebuilds the frame after one corner moves: each side is taken from its two corners
        /// through the given min or max function, converted to parent space and pushed out by
        /// cornerMargin, giving left, bottom, right and top in x, y, z, w.
        /// </summary>
        public void FitCornerSize(CornerFitFunc fitFuncX, CornerFitFunc fitFuncY)
        {
            var p = selfPosition;
            float4 bounds;
            bounds.x = p.x + fitFuncX(ulc.transform.localPosition.x, blc.transform.localPosition.x) - cornerMargin;
            bounds.y = p.y + fitFuncY(blc.transform.localPosition.y, brc.transform.localPosition.y) - cornerMargin;

            bounds.z = p.x + fitFuncX(urc.transform.localPosition.x, brc.transform.localPosition.x) + cornerMargin;
            bounds.w = p.y + fitFuncY(ulc.transform.localPosition.y, urc.transform.localPosition.y) + cornerMargin;

            // No extra margin is added here, because cornerMargin is already included in the edges
            // above.
            FitToBounds(RectBounds(bounds, 0f));
        }

        public Vector2 GetSize()
        {
            return rectSize;
        }

        public void SetSize(Vector3 size)
        {
            // The bar sits 0.4 above the top edge and slightly toward the viewer in z.
            barHolder.localPosition = new Vector3(0f, (size.y * 0.5f) + 0.4f, -0.05f);
            bkg.localScale = size;
            rectSize = size;

            bkgBar.localScale = new Vector3(size.x, bkgBar.localScale.y, 1f);

            // The two buttons sit 0.4 in from each end of the bar.
            btnSettings.localPosition = new Vector3(-(size.x * 0.5f) + 0.4f, 0f, -0.01f);
            btnCollapse.localPosition = new Vector3((size.x * 0.5f) - 0.4f, 0f, -0.01f);

            slicer.Calculate();
            barSlicer.Calculate();

            // Corners are placed relative to the centre, so they receive half the size.
            AdjustCorners(size * 0.5f);
        }

        public Vector3 GetPosition()
        {
            return selfPosition;
        }

        public void SetPosition(Vector3 pos)
        {
            // Depth is forced to 0.15 whatever the caller passes, including bounds centres whose z
            // is 0.
            pos.z = 0.15f;
            transform.localPosition = pos;
            selfPosition = pos;
        }

        /// <summary>
        /// Packs the axis-aligned extent of the node pivots as x=minX, y=minY, z=maxX, w=maxY,
        /// seeded from the first node. Example: nodes at (0,0) and (4,2) give (0,0,4,2); with the
        /// 3.1 margin this becomes centre (2,1) and size (7.1,5.1).
        /// </summary>
        private Bounds CalculateNodesBounds()
        {
            float4 rect;
            rect.x = rect.z = nodes[0].transform.localPosition.x;
            rect.y = rect.w = nodes[0].transform.localPosition.y;
            foreach(var node in nodes)
            {
                var v = node.transform.localPosition;
                if (v.x < rect.x)
                {
                    rect.x = v.x;
                }
                if (v.x > rect.z)
                {
                    rect.z = v.x;
                }
                if (v.y < rect.y)
                {
                    rect.y = v.y;
                }
                if (v.y > rect.w)
                {
                    rect.w = v.y;
                }
            }

            return RectBounds(rect, 3.1f);
        }

        /// <summary>
        /// The centre is the midpoint, and the size is the full span plus the margin, so each side
        /// grows by half the margin. The abs keeps the size positive if min and max are swapped.
        /// </summary>
        private Bounds RectBounds(float4 rect, float margin)
        {
            var center = new Vector3(math.lerp(rect.x, rect.z, 0.5f), math.lerp(rect.y, rect.w, 0.5f));
            var x = math.abs(center.x - rect.z) * 2f;
            var y = math.abs(center.y - rect.w) * 2f;
            var size = new Vector3(margin + x, margin + y);
            return new Bounds(center, size);
        }

        /// <summary>
        /// Each corner's bounds vector scales the half-size component-wise to place that corner; z
        /// becomes 0. Example: half-size (3.55,2.55) minus 0.55 gives (3.0,2.0).
        /// </summary>
        private void AdjustCorners(Vector3 size)
        {
            size -= Vector3.one * cornerMargin;

            ulc.SetPosition(size * ulc.bounds);
            urc.SetPosition(size * urc.bounds);
            blc.SetPosition(size * blc.bounds);
            brc.SetPosition(size * brc.bounds);
        }

        /// <summary>
        /// Nodes already in any group, this one included, are ignored, so a node is never listed
        /// twice or held by two groups.
        /// </summary>
        public void Add(LogicEditorNode node)
        {
            if (node.nodeGroup != null)
            {
                return;
            }

            nodes.Add(node);
            node.nodeGroup = this;
        }

        /// <summary>
        /// Only a node owned by this group is removed.
        /// </summary>
        public void Remove(LogicEditorNode node)
        {
            if (node.nodeGroup != this)
            {
                return;
            }

            nodes.Remove(node);
            node.nodeGroup = null;
        }

        public void ShowMenu()
        {
            var m = LevelEditorInspector.Find<LogicEditorGroupMenu>();
            m.Show(this);
        }

        public void DoCollapse()
        {
            NodeGroupUtility.Collapse(this);
            LogicEditorManager.AlterChange();
        }

        /// <summary>
        /// Returns early when the group is not alive, so repeated calls do nothing. The GameObject
        /// is hidden, not destroyed.
        /// </summary>
        public void Dispose()
        {
            if(!alive)
            {
                return;
            }

            foreach(var node in nodes)
            {
                node.nodeGroup = null;
            }
            nodes.Clear();

            editorNode = null;
            collapsed = false;
            alive = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Format is "x;y;w;h|name|collapsed", where x and y are the frame centre, w and h the full
        /// size, and collapsed is 1 or 0.
        /// </summary>
        public string GetSave()
        {
            var p = GetPosition();
            var r = GetSize();

            var res = p.x.RoundToDecimals(2) + ";" + p.y.RoundToDecimals(2) + ";";
            res += r.x.RoundToDecimals(2) + ";" + r.y.RoundToDecimals(2) + "|";
            res += groupName + "|" + (collapsed ? 1 : 0);

            return res;
        }

        /// <summary>
        /// An empty string leaves the group unchanged. Geometry goes through FitToBounds, so the
        /// bar and corners are laid out again. The third field is optional, and any value other
        /// than "0" only sets the collapsed flag.
        /// </summary>
        public void Load(string save)
        {
            if (string.IsNullOrEmpty(save))
            {
                return;
            }

            var g = save.Split('|');

            var pr = g[0].Split(';');
            float x = GameExtensions.ParseFloat(pr[0]);
            float y = GameExtensions.ParseFloat(pr[1]);
            float w = GameExtensions.ParseFloat(pr[2]);
            float h = GameExtensions.ParseFloat(pr[3]);
            Bounds bounds = new Bounds(new Vector3(x, y, 0f), new Vector3(w, h, 0f));
            FitToBounds(bounds);

            SetTitle(g[1]);

            if (g.Length > 2)
            {
                collapsed = g[2] != "0";
            }
        }
    }
}
