/*
 * Keeps the level editor's on-screen links between logic nodes in step with the node graph, using
 * three mesh builders: one for lines, one for midpoint caps and one for direction markers. Every
 * edge has a stable id and a mesh index (idx). The Data tables map nodes to edge ids and mesh
 * slots back to ids, and removal shifts later indices down so the tables keep matching. Connect
 * and remove calls change both the logical next/prev lists and the meshes, then rebuild mesh data
 * and recolor. Gesture events drive line updates while nodes are dragged. Static members go
 * through the single instance set in Awake, so they need Awake to have run first.
 */
namespace LevelEditor {
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

public class LogicNodeDrawer : MonoBehaviour {

    /// <summary>
    /// Shared lookup tables and drag scratch lists, read and changed by every connect, remove and
    /// move path below.
    /// </summary>
    public readonly Data data = new Data();

    [SerializeField] CombinedFreqLineMaker lineMaker;
    [SerializeField] CombinedFreqLineCaps capsMaker;
    [SerializeField] CombinedFreqLineDirs dirsMaker;
    [SerializeField] Material capsNormalMat;
    [SerializeField] Material capsAddMat;

    [SerializeField] Material defaultMaterial;
    [SerializeField] Material groupSelectedMaterial;
    [SerializeField] Material reviewMaterial;

    [HeaderAttribute("Colors")]
    public Color defaultEdgeColor;

    [SerializeField] GameObject capRemoveObj;
    [SerializeField] Renderer capsRenderer;

    /// <summary>
    /// Batching flag: while true, ConnectNodes skips its checks and mesh rebuild, and
    /// RemoveEdgeOfIndex stops before its post-removal work, so callers can change many edges and
    /// rebuild once.
    /// </summary>
    bool disableColliderUpdate;

    /// <summary>
    /// Source of new edge ids, taken and incremented once per ConnectNodes call.
    /// </summary>
    int nextEdgeId = 1;

    /// <summary>
    /// Last pointer position in Child mode; each move event applies only the change since the
    /// previous event.
    /// </summary>
    float3 lastNodePosition;
    public enum MoveMode { Single, Child }
    MoveMode moveMode;

    static LogicNodeDrawer instance;

    public static LogicEditorNode DragMoveAreaNode {
        get;
        private set;
    }

    public enum SelectType { Default, Group, Review }

    public static Material GetSelectionMaterial (SelectType type) {
        if (type == SelectType.Default) {
            return instance.defaultMaterial;
        }
        else if (type == SelectType.Group) {
            return instance.groupSelectedMaterial;
        }
        else if (type == SelectType.Review) {
            return instance.reviewMaterial;
        }
        return null;
    }

    public static void SetDefaultMaterial () {
        instance._SetDefaultMaterial ();
    }
    /// <summary>
    /// Only nodes that LogicEditorNodeHelper reports as logic nodes get the default material; other
    /// nodes keep theirs.
    /// </summary>
    public void _SetDefaultMaterial () {
        if (!LogicEditorManager.IsValid ()) {
            return;
        }

        var nodes = LogicEditorManager.GetNodes ();
        foreach (var n in nodes) {
            if (LogicEditorNodeHelper.IsLogicNode (n)) {
                n.renderer.sharedMaterial = defaultMaterial;
            }
        }
    }

    void Awake () {
        // Every static member reads instance, so static calls made before Awake would find it
        // unset.
        NodeGroupDrawer.DrawerRef = this;
        instance = this;
    }

    void Start () {
        LevelEditorGestureHandler.OnMove += ProcessNodeMovement;
        LevelEditorGestureHandler.OnBeginMove += BeginNodeMovement;
        LevelEditorGestureHandler.OnLeaveMovable += UpdateNodesOnLeave;

        // Starts in normal caps mode, which also shows the caps of special edges (see
        // SetCapsAddMode).
        SetCapsAddMode (false);
        CreateDragAreaMovable ();
    }

    void CreateDragAreaMovable () {
        // A hidden placeholder node with id int.MaxValue; it is registered in nodeEdges so edges
        // can attach to it.
        DragMoveAreaNode = new GameObject ().AddComponent<LogicEditorNode> ();

        DragMoveAreaNode.gameObject.SetActive (false);
        DragMoveAreaNode.transform.parent = transform;
        DragMoveAreaNode.id = int.MaxValue;

        SetupNode (DragMoveAreaNode);
    }

    void ProcessNodeMovement (IMovable movable, Vector2 position) {
        if (!gameObject.activeInHierarchy)
            return;

        var node = movable as LogicEditorNode;
        if (node == null)
            return;

        if (moveMode == MoveMode.Single) {
            UpdateLinesToNode (node);
        }
        else {
            // Child mode works with deltas: a move from (2,3) to (2.5,3) shifts every follower by
            // (0.5,0). lastNodePosition is then advanced so the next event adds only its own
            // change.
            float3 currentPos = LogicEditorManager.CalculatePosition (position);
            MoveGroupNodes (currentPos - lastNodePosition);

            var groupMovingNodes = data.groupMovingNodes;
            for (int i = groupMovingNodes.Count - 1; i >= 0; i--) {
                UpdateLinesToNode (groupMovingNodes[i]);
            }

            lastNodePosition = currentPos;
        }

        // UpdateLinesToNode only stages new positions; ApplyMove pushes them to the three mesh
        // builders.
        ApplyMove ();
    }

    void BeginNodeMovement (IMovable movable) {
        var node = movable as LogicEditorNode;
        if (node == null)
            return;
        // Sets the start point for the deltas that ProcessNodeMovement computes in Child mode.
        lastNodePosition = node.transform.localPosition;

        // The caps collider is switched off for the whole drag and back on in UpdateNodesOnLeave.
        capsMaker.ToggleCollider (false);

        if (moveMode == MoveMode.Child) {
            var movedNodes = data.movedChildrenNodes;
            // The dragged node's id is marked first, so a link that loops back to it is not
            // followed again.
            movedNodes.Clear ();
            movedNodes.Add (node.id);

            var groupMovingNodes = data.groupMovingNodes;
            groupMovingNodes.Clear ();

            PopulateGroupNodes (node);
        }
    }

    /// <summary>
    /// Depth-first walk along next links that gathers the dragged node and its followers in the
    /// same nodeGroup. HashSet.Add returns false for ids already seen, which stops cycles. An id is
    /// marked before the group check, so a node from another group is recorded but its branch is
    /// not walked.
    /// </summary>
    void PopulateGroupNodes (LogicEditorNode node) {
        data.groupMovingNodes.Add (node);

        for (int i = 0; i < node.node.next.Count; i++) {
            if (!data.movedChildrenNodes.Add (node.node.next[i].logicNode.id))
                continue;

            if (node.nodeGroup != node.node.next[i].logicNode.nodeGroup)
                continue;

            PopulateGroupNodes (node.node.next[i].logicNode);
        }
    }

    public void MoveGroupNodes (float3 delta) {
        if (moveMode == MoveMode.Single)
            return;

        var groupMovingNodes = data.groupMovingNodes;
        // The loop stops before index 0, which holds the dragged node itself, so only its
        // followers are shifted here.
        for (int i = groupMovingNodes.Count - 1; i > 0; i--) {
            var node = groupMovingNodes[i];
            node.OnMove (node.transform.localPosition + (Vector3)delta);
        }
    }

    public void UpdateNodesOnLeave (IMovable movable) {
        var node = movable as LogicEditorNode;
        if (node == null)
            return;

        if (moveMode == MoveMode.Single) {
            UpdateLinesToNode (node);
        }
        else {
            var movingNodes = data.groupMovingNodes;

            // All nodes finish their leave step first, and only then are lines redrawn, so each
            // line uses final positions at both ends.
            for (int i = movingNodes.Count - 1; i >= 0; i--) {
                movingNodes[i].OnLeave ();
            }

            for (int i = movingNodes.Count - 1; i >= 0; i--) {
                UpdateLinesToNode (movingNodes[i]);
            }
        }

        ApplyMove ();

        capsMaker.ToggleCollider (true);
    }

    public void UpdateAllLines () {
        foreach (var n in data.nodeEdges.Keys) {
            UpdateLinesToNode (n);
        }
        UpdateLineMakerData ();
    }

    /// <summary>
    /// Redraws every edge that touches node, whichever end it is on, from the current local
    /// positions of both endpoints. The cap sits at the midpoint only when the target is visible.
    /// The direction marker takes a flag for an invisible target.
    /// </summary>
    public static void UpdateLinesToNode (LogicEditorNode node) {
        if (!instance.data.nodeEdges.TryGetValue (node, out var edgeList))
            return;

        var dataEdgeIdToEdge = instance.data.edgeIdToEdge;

        for (int i = edgeList.Count - 1; i >= 0; i--) {
            var edge = dataEdgeIdToEdge[edgeList[i]];

            float2 v1 = (float2)(Vector2)edge.from.transform.localPosition;
            float2 v2 = (float2)(Vector2)edge.to.transform.localPosition;

            instance.lineMaker.MoveLine (edge.idx, ref v1, ref v2);

            if (edge.to.IsVisible) {
                // Midpoint example: endpoints (0,0) and (4,2) put the cap at (2,1).
                float2 position = math.lerp (v1, v2, .5f);
                instance.capsMaker.Move (edge.idx, ref position);
            }

            instance.dirsMaker.Move (edge.idx, v1, v2, !edge.to.IsVisible);
        }
    }

    void ApplyMove () {
        lineMaker.ApplyMove ();
        capsMaker.ApplyMove ();
        dirsMaker.ApplyMove ();
    }

    public void SetMoveMode (int mode) {
        moveMode = (MoveMode)mode;
    }

    public void Clear () {
        data.nodeEdges.Clear ();
        data.edgeIdToEdge.Clear ();
        data.edgeOfMeshIndex.Clear ();

        lineMaker.Clear ();
        capsMaker.Clear ();
        dirsMaker.Clear ();
        // Edge ids begin again from this value after a clear.
        nextEdgeId = -1;

        disableColliderUpdate = false;

        // nodeEdges was just emptied, so the drag placeholder is registered again for edges to
        // attach to it.
        if (DragMoveAreaNode != null) {
            SetupNode (DragMoveAreaNode);
        }
    }

    public class ConnectionException : System.Exception {
        public readonly string description;
        public ConnectionException (string desc){
            description = desc;
        }
    }

    /// <summary>
    /// Tables for the edge graph. nodeEdges lists the id of every edge touching a node at either
    /// end. edgeIdToEdge resolves ids. Slot i of edgeOfMeshIndex holds the id of the edge whose idx
    /// is i. The last two members are scratch state for Child-mode drags.
    /// </summary>
    public sealed class Data {
        public readonly Dictionary<LogicEditorNode, List<int>> nodeEdges = new Dictionary<LogicEditorNode, List<int>>();
        public readonly Dictionary<int, Edge> edgeIdToEdge = new Dictionary<int, Edge>();
        public readonly List<int> edgeOfMeshIndex = new List<int>();
        public readonly HashSet<int> movedChildrenNodes = new HashSet<int>();
        public readonly List<LogicEditorNode> groupMovingNodes = new List<LogicEditorNode>();
    }

    public void HideEdge (Edge edge) {
        // Drops the edge's meshes and table entries but keeps the logical next/prev links. It
        // forces cap removal whatever the target's visibility.
        RemoveEdgeOfIndex (edge.idx, false, true);
    }

    void HideEdgeCap (Edge edge) {
        // The cap is parked far from the nodes rather than removed, so the cap entries stay where
        // they are.
        if (edge.to.IsVisible) {
            float2 freeze;
            freeze.x = -1000;
            freeze.y = -1000;
            instance.capsMaker.Move (edge.idx, ref freeze);
            instance.capsMaker.UpdateMeshData ();
        }
    }

    void ShowEdgeCap (Edge edge) {
        if (edge.to.IsVisible) {
            float2 from = (float2)(Vector2)edge.from.transform.localPosition;
            float2 to = (float2)(Vector2)edge.to.transform.localPosition;
            float2 result = math.lerp (from, to, 0.5f);

            instance.capsMaker.Move (edge.idx, ref result);
            instance.capsMaker.UpdateMeshData ();
        }
    }

    /// <summary>
    /// Affects only edges with a dialogue-question or node-activate action at either end (see
    /// IsSpecialNode).
    /// </summary>
    void ToggleSpecialEdgesCaps (bool toggle) {
        foreach (var edge in data.edgeIdToEdge.Values) {
            if (IsSpecialNode (edge.from) || IsSpecialNode (edge.to)) {
                if (toggle) {
                    ShowEdgeCap (edge);
                }
                else {
                    HideEdgeCap (edge);
                }
            }
        }
    }

    /// <summary>
    /// Recolors edges according to new connections
    /// </summary>
    public static void RecolorEdges () {
        // Three passes: base colors, then cycle highlighting, then one ApplyColor. Cycle edges are
        // colored after the base pass, so cyan overrides green or red on them.
        var getAll = LogicEditorManager.GetItems<LogicEditorNode> ();

        var meshIndex = instance.data.edgeOfMeshIndex;
        for (int i = meshIndex.Count - 1; i >= 0; i--) {
            var e = instance.data.edgeIdToEdge[meshIndex[i]];
            var color = instance.SpecialCaseEdgeColor (e.from, e.to);
            // default(Color) is the "no special color" result from SpecialCaseEdgeColor, so those
            // edges fall back to defaultEdgeColor.
            if (color == default(Color)) {
                color = instance.defaultEdgeColor;
            }
            instance.lineMaker.SetLineColor (i, color);
        }

        var cycleFoundPathfinder = new PathTracer.CycleFound ((nodeFrom, nodeTo) => {
            instance.SetConnectionColor (nodeFrom, nodeTo, Color.cyan);
        });
        PathTracer.DetectLoops (getAll, cycleFoundPathfinder);

        instance.lineMaker.ApplyColor ();
    }

    internal void RemoveEdge () {
        // The hit triangle index is halved to get the edge slot, two triangles per entry: triangle
        // 7 gives slot 3.
        int hit_index = MUI_Input.hitIndexMUI / 2;
        int selectedEdge;
        selectedEdge = data.edgeOfMeshIndex[hit_index];

        var edgeToRemove = data.edgeIdToEdge[selectedEdge];

        // Links between two initial nodes cannot be removed; the user gets an alert instead.
        if (edgeToRemove != null && edgeToRemove.from != null && LogicEditorManager.IsInitialNode (edgeToRemove.from) && edgeToRemove.to != null && LogicEditorManager.IsInitialNode (edgeToRemove.to)) {
            LevelEditorAlert.ShowMessage (Trl.Get ("tNodeExceptionEditPrimary"));
            return;
        }

        var pos = capsMaker.GetPosition (hit_index);
        // Two-tap removal: the first tap, or a tap on a different cap, shows the remove marker at
        // that cap. A second tap on the same cap while the marker is shown removes the edge.
        if (capRemoveObj.transform.localPosition != pos || !capRemoveObj.activeSelf) {
            capRemoveObj.SetActive (true);
            capRemoveObj.transform.localPosition = pos;
        }
        else if (capRemoveObj.activeSelf) {
            RemoveEdgeOfIndex (hit_index);
            RecolorEdges ();
            LogicEditorManager.AlterChange ();
            capRemoveObj.SetActive (false);
        }
    }

    public void RemoveConnectingNodes (LogicEditorNode node) {
        // Batches the removals; the mesh rebuild happens once below, and only if something was
        // removed.
        disableColliderUpdate = true;
        bool update = false;

        for (int i = data.nodeEdges[node].Count - 1; i >= 0; i--) {

            var connectEdge = data.edgeIdToEdge[data.nodeEdges[node][i]];

            // Incoming edges are kept; only edges going out from node are removed.
            if (connectEdge.to == node)
                continue;

            update = true;
            RemoveEdgeOfIndex (connectEdge.idx);
        }

        disableColliderUpdate = false;

        if (update) {
            UpdateLineMakerData ();
        }
    }

    /// <summary>
    /// Note: This method DOES NOT recolor the edges after removal
    /// </summary>
    public void RemoveEdgeOfIndex (int selectedEdge, bool removeNodeConnections = true, bool forceRemoveCap = false) {
        // -1 is the "not found" value from FindConnectingEdgeIndex, so that result can be passed
        // straight in.
        if (selectedEdge == -1)
            return;

        int targetEdgeID = data.edgeOfMeshIndex[selectedEdge];
        var targetEdge = data.edgeIdToEdge[targetEdgeID];

        if (removeNodeConnections) {
            // The null-conditional calls let edges to nodes without logic data be removed from the
            // view.
            targetEdge.from.node?.next.Remove (targetEdge.to.node);
            targetEdge.to.node?.prev.Remove (targetEdge.from.node);

            targetEdge.from.UpdateIcon ();
            targetEdge.to.UpdateIcon ();
        }

        lineMaker.RemoveLine (selectedEdge);

        // Non-short-circuit OR; caps were only added for visible targets, unless forceRemoveCap is
        // set.
        if (targetEdge.to.IsVisible | forceRemoveCap) {
            capsMaker.Remove (selectedEdge);
        }

        dirsMaker.Remove (selectedEdge);

        data.edgeOfMeshIndex.RemoveAt (selectedEdge);
        data.edgeIdToEdge.Remove (targetEdgeID);
        data.nodeEdges[targetEdge.from].Remove (targetEdgeID);
        data.nodeEdges[targetEdge.to].Remove (targetEdgeID);

        // Keeps idx equal to mesh slot after RemoveAt: with edges at idx 0, 1, 2, removing 1 moves
        // the old 2 down to 1. The removed edge is already out of edgeIdToEdge, so it is not
        // touched.
        var values = data.edgeIdToEdge.Values;
        foreach (var e in values) {
            if (e.idx < selectedEdge)
                continue;
            e.idx--;
        }

        // In batch mode the dialogue cleanup, mesh rebuild and rootSynced reset below are all
        // skipped.
        if (disableColliderUpdate)
            return;

        SpecialCaseEdgeRemove (targetEdge);

        UpdateLineMakerData ();

        PathValidator.rootSynced = false;
    }

    public static void ApplyColor () {
        instance.lineMaker.ApplyColor ();
    }


    /// <summary>
    /// Rebuilds all three meshes. Unless batching, it cycles the caps collider off and on so it
    /// matches the new mesh.
    /// </summary>
    public static void UpdateLineMakerData () {
        instance.capsMaker.UpdateMeshData ();
        instance.dirsMaker.UpdateMeshData ();
        instance.lineMaker.UpdateMeshData ();

        if (instance.disableColliderUpdate)
            return;

        instance.capsMaker.ToggleCollider (false);
        instance.capsMaker.ToggleCollider (true);
    }

    public class Edge {
        public int idx;
        public LogicEditorNode from;
        public LogicEditorNode to;
    }

    /// <summary>
    /// When a dialogue question loses its link to the node named as its yes or no target, that
    /// target is reset to 0.
    /// </summary>
    void SpecialCaseEdgeRemove (Edge edge) {
        var node = edge.from.node;
        if (node == null)
            return;

        if (node.type == Node.Type.Action) {
            var action = ((ActionNode)node).action;
            if (action is A_Dialoque_Question dq) {
                if (dq.activateNodeYes == edge.to.id) {
                    dq.activateNodeYes = 0;
                }
                if (dq.activateNodeNo == edge.to.id) {
                    dq.activateNodeNo = 0;
                }
            }
        }
    }

    /// <summary>
    /// Condition and Action types get their logic data here; other types are left with node null.
    /// That is why many checks below test node for null.
    /// </summary>
    public LogicEditorNode CreateNode (LogicEditorNode.Type type, float3 position) {
        var newNode = LogicEditorNodePool.Get (type);
        newNode.transform.localPosition = position;

        Node nodeData = null;
        if (type == LogicEditorNode.Type.Action) {
            nodeData = new ActionNode (newNode);
        }
        else if (type == LogicEditorNode.Type.Condition) {
            nodeData = new ConditionNode (newNode);
        }
        newNode.node = nodeData;

        SetupNode (newNode);

        return newNode;
    }

    /// <summary>
    /// If <paramref name="set"/> == true, connection lines are breakable (on link line removal),
    /// if false, they cannot be removed (via the same physical method)
    /// </summary>
    public static void SetCapsAddMode (bool set) {
        if (set) {
            instance.capsRenderer.sharedMaterial = instance.capsAddMat;
        }
        else {
            instance.capsRenderer.sharedMaterial = instance.capsNormalMat;
        }
        // Inverted on purpose: add mode hides the caps of special edges, and normal mode shows
        // them again.
        instance.ToggleSpecialEdgesCaps (set == false);
    }

    void SetupNode (LogicEditorNode editorNode) {
        if (data.nodeEdges.TryGetValue (editorNode, out var list)) {
            list.Clear ();
        }
        else {
            data.nodeEdges.Add (editorNode, new List<int>());
        }
    }

    public static void DisableColliderUpdate (bool disable) {
        instance.disableColliderUpdate = disable;
        if (!disable) {
            instance.capsMaker.ToggleCollider (false);
            instance.capsMaker.ToggleCollider (true);
        }
    }

    /// <summary>
    /// Returns true if <paramref name="go"/> is the connection lines object
    /// </summary>
    public static bool IsCapsObject (GameObject go) {
        return instance.capsMaker.gameObject == go;
    }

    public static void CapNodeConnect (LogicEditorNode node, int hitTriangle) {

        // Splits the edge under the hit cap and inserts node between its two ends, so n1→n2
        // becomes n1→node→n2.
        int hit = hitTriangle / 2;
        int edgeID = instance.data.edgeOfMeshIndex[hit];
        var edge = instance.data.edgeIdToEdge[edgeID];
        var n1 = edge.from;
        var n2 = edge.to;

        // The old edge goes first, so that the existing n1→n2 link does not trip the connected and
        // single-link checks below.
        instance.RemoveEdgeOfIndex (hit);
        try {
            instance.CheckConnection (n1, node);
            instance.CheckConnection (node, n2);
        }
        catch{
            // If either new link is rejected, the original link is restored and the
            // ConnectionException goes up to the caller.
            instance.ConnectNodes (n1, n2);
            throw;
        }

        instance.ConnectNodes (n1, node);
        instance.ConnectNodes (node, n2);
    }

    /// <summary>
    /// Throws ConnectionException with a translation key on the first broken rule. It returns
    /// quietly if the link is allowed.
    /// </summary>
    void CheckConnection (LogicEditorNode n1, LogicEditorNode n2) {
        if (n1.id == n2.id)
            throw new ConnectionException ("tNodeExceptionConnected");

        //== GROUP NODE
        if (n2 is LogicEditorGroupNode)
            throw new ConnectionException ("tNodeExceptionGroupNode");

        //Return if already connected
        if (AreConnected (n1, n2))
            throw new ConnectionException ("tNodeExceptionConnected");

        //== RESTRICTED CONNECTIBILITY
        if (LogicEditorManager.IsInitialNode (n1) && LogicEditorManager.IsInitialNode (n2))
            throw new ConnectionException ("tNodeExceptionEditPrimary");

        // Only an end-chapter node may link into a begin-chapter node.
        if (!(n1.LogicRef is A_EndChapter) && n2.LogicRef is A_BeginChapter) {
            throw new ConnectionException ("tNodeExceptionBeginChapter");
        }

        if (n1.node.type == Node.Type.Action) {
            var action = ((ActionNode)n1.node).action;
            // Dialogue questions may have any number of outgoing links.
            if (action is A_Dialoque_Question) {
                return;
            }
            else if (action is A_Node_Activate && n1.node.next.Count >= 1) {
                throw new ConnectionException ("tNodeExceptionSingle");
            }

            if (n2.node == null)
                return;
            // Any other action may have at most one outgoing link to another action node.
            if (CountConnectingNodes (n1, Node.Type.Action) > 0 && n2.node.type == Node.Type.Action) {
                throw new ConnectionException ("tNodeExceptionSingle");
            }
        }
    }

    public static Edge VisibleConnectNodes (LogicEditorNode n1, LogicEditorNode n2) {
        // Draws the link only; the next/prev lists stay unchanged and no recolor or icon update
        // happens.
        return instance.ConnectNodes (n1, n2, skipLogicalConnection: true);
    }

    /// <summary>
    /// Connects 'n1' to 'n2'
    /// </summary>
    public Edge ConnectNodes (LogicEditorNode n1, LogicEditorNode n2, Color color = default, bool isInitialization = false, bool skipLogicalConnection = false) {
        // Validation runs only for single interactive connects; batch and initialization callers
        // skip it.
        if (!disableColliderUpdate && !isInitialization) {
            CheckConnection (n1, n2);
        }
        if (!skipLogicalConnection) {
            n1.node?.next.Add (n2.node);
            n2.node?.prev.Add (n1.node);
        }

        float2 from = (float2)(Vector2)n1.transform.localPosition;
        float2 to = (float2)(Vector2)n2.transform.localPosition;

        data.nodeEdges[n1].Add (nextEdgeId);
        data.nodeEdges[n2].Add (nextEdgeId);

        var edge = new Edge () {
            idx = lineMaker.AddLine (ref from, ref to),
            from = n1,
            to = n2
        };

        if (n2.IsVisible) {
            var center = math.lerp (from, to, .5f);
            capsMaker.Add (ref center);
        }
        dirsMaker.Add (from, to, !n2.IsVisible);

        // The id is added at the same time as the line, so that slot i in edgeOfMeshIndex names
        // the edge whose idx is i. After this the counter is advanced.
        data.edgeOfMeshIndex.Add (nextEdgeId);
        data.edgeIdToEdge.Add (nextEdgeId++, edge);

        if (disableColliderUpdate)
            return edge;

        lineMaker.UpdateMeshData ();
        capsMaker.UpdateMeshData ();
        dirsMaker.UpdateMeshData ();

        // Turning the collider off and on again refreshes it from the new caps mesh.
        capsMaker.ToggleCollider (false);
        capsMaker.ToggleCollider (true);

        PathValidator.rootSynced = false;

        if (!skipLogicalConnection) {
            RecolorEdges ();
        }

        if (!skipLogicalConnection && !isInitialization) {
            n1.UpdateIcon ();
            n2.UpdateIcon ();
        }

        return edge;
    }

    public static void UpdateNodeLinesColor (LogicEditorNode node) {
        var connecting = instance.data.nodeEdges[node];
        for (int i = connecting.Count - 1; i >= 0; i--) {
            var edge = instance.data.edgeIdToEdge[connecting[i]];
            // The color is looked up with node as the source end of each of its edges; the default
            // color is the fallback.
            var color = instance.SpecialCaseEdgeColor (node, edge.to);
            if (color == default(Color)) {
                color = instance.defaultEdgeColor;
            }
            instance.lineMaker.SetLineColor (edge.idx, color);
        }

        instance.lineMaker.ApplyColor ();
    }

    public void SetConnectionColor (LogicEditorNode from, LogicEditorNode to, Color color) {
        // Colors only a link going out from 'from'; when none exists, -1 is passed on.
        int connectingIndex = FindConnectingEdgeIndex (from, to);
        lineMaker.SetLineColor (connectingIndex, color);
    }

    public List<LogicEditorNode> GetNodes () {
        return new List<LogicEditorNode> (data.nodeEdges.Keys);
    }

    bool AreConnected (LogicEditorNode n1, LogicEditorNode n2) {
        for (int i = n1.node.prev.Count - 1; i >= 0; i--) {
            if (n1.node.prev[i] == n2.node)
                return true;
        }
        for (int i = n1.node.next.Count - 1; i >= 0; i--) {
            if (n1.node.next[i] == n2.node)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Counts only outgoing edges whose target has logic data of the given type; incoming edges are
    /// skipped.
    /// </summary>
    int CountConnectingNodes (LogicEditorNode node, Node.Type type) {
        int count = 0;
        for (int i = data.nodeEdges[node].Count - 1; i >= 0; i--) {
            var connectEdge = data.edgeIdToEdge[data.nodeEdges[node][i]];

            if (connectEdge.to == node || connectEdge.to.node == null)
                continue;

            if (connectEdge.to.node.type == type)
                count++;
        }
        return count;
    }

    int CountConnectingNodes (LogicEditorNode node) {
        int count = 0;
        for (int i = data.nodeEdges[node].Count - 1; i >= 0; i--) {
            var connectEdge = data.edgeIdToEdge[data.nodeEdges[node][i]];

            if (connectEdge.to == node)
                continue;

            count++;
        }
        return count;
    }

    /// <summary>
    /// Returns the type of the first outgoing target found with logic data, or Action if there is
    /// none.
    /// </summary>
    Node.Type GetConnectingType (LogicEditorNode node) {
        for (int i = data.nodeEdges[node].Count - 1; i >= 0; i--) {
            var connectEdge = data.edgeIdToEdge[data.nodeEdges[node][i]];

            if (connectEdge.to == node || connectEdge.to.node == null)
                continue;

            return connectEdge.to.node.type;
        }

        return Node.Type.Action;
    }

    public int FindConnectingEdgeIndex (LogicEditorNode n1, LogicEditorNode n2) {
        // Searches only edges listed for n1 with n2 as target, so it finds links in the n1→n2
        // direction only.
        for (int i = data.nodeEdges[n1].Count - 1; i >= 0; i--) {
            var curEdge = data.edgeIdToEdge[data.nodeEdges[n1][i]];
            if (curEdge.to == n2) {
                return curEdge.idx;
            }
        }
        return -1;
    }

    public void RemoveNode (LogicEditorNode node) {
        // Edges and links are removed before node data is cleared, because the removal steps read
        // node.node.
        BreakAllConnections (node);
        data.nodeEdges.Remove (node);
        if (!(node is LogicEditorGroupNode))
            RecolorEdges ();
        node.node = null;
        node.Dispose ();
    }

    public static void BreakVisibleConnections (LogicEditorNode node) {
        if (!instance.data.nodeEdges.TryGetValue (node, out var connectedEdges))
            return;

        DisableColliderUpdate (true);
        for (int i = connectedEdges.Count - 1; i >= 0; i--) {
            var connectEdge = instance.data.edgeIdToEdge[connectedEdges[i]];
            instance.RemoveEdgeOfIndex (connectEdge.idx, false);
        }
        DisableColliderUpdate (false);

        instance.lineMaker.UpdateMeshData ();
        instance.capsMaker.UpdateMeshData ();
        instance.dirsMaker.UpdateMeshData ();
    }

    public void BreakAllConnections (LogicEditorNode node) {
        if (!data.nodeEdges.TryGetValue (node, out var connectedEdges))
            return;

        DisableColliderUpdate (true);
        // Each removal shrinks connectedEdges, so i is reset to Count, and after the loop's
        // decrement it always points at the last remaining edge until none are left.
        for (int i = connectedEdges.Count - 1; i >= 0; i--) {
            var connectEdge = data.edgeIdToEdge[connectedEdges[i]];
            RemoveEdgeOfIndex (connectEdge.idx);
            i = connectedEdges.Count;
        }

        // Links to neighbours may exist with no drawn edge, so the prev/next lists are cleared on
        // both sides directly.
        if (node.node != null) {
            for (int i = node.node.prev.Count - 1; i >= 0; i--) {
                node.node.prev[i].next.Remove (node.node);
            }
            for (int i = node.node.next.Count - 1; i >= 0; i--) {
                node.node.next[i].prev.Remove (node.node);
            }
            node.node.prev.Clear ();
            node.node.next.Clear ();
        }
        DisableColliderUpdate (false);

        lineMaker.UpdateMeshData ();
        capsMaker.UpdateMeshData ();
        dirsMaker.UpdateMeshData ();
    }

    Color SpecialCaseEdgeColor (LogicEditorNode from, LogicEditorNode to) {
        // default(Color) means "no special color", and callers then use defaultEdgeColor.
        if (from.node == null || to.node == null) {
            return default;
        }
        if (from.node.type == Node.Type.Action) {
            var ILog = from.LogicRef;
            if (ILog is A_Dialoque_Question dq) {
                // Dialogue question links show green to the "yes" target and red to the "no"
                // target.
                if (dq.activateNodeYes == to.id) {
                    return Color.green;
                }
                if (dq.activateNodeNo == to.id) {
                    return Color.red;
                }
            }
            else if (ILog is A_Node_Activate na) {
                if (na.id == to.id) {
                    // A node-activate link to its target is green when setTo is true and red when
                    // it is false.
                    return na.setTo ? Color.green : Color.red;
                }
            }
        }
        return default;
    }

    public static bool IsSpecialNode (LogicEditorNode node) {
        if (node == null)
            return false;
        if (node.node == null)
            return false;
        if (node.node.type == Node.Type.Action) {
            var ILogic = ((ActionNode)node.node).action;
            if (ILogic is A_Dialoque_Question)
                return true;
            if (ILogic is A_Node_Activate)
                return true;
        }
        return false;
    }
}
}
