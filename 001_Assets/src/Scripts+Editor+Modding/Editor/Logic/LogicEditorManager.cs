/*
 * Runs the node-graph logic editor scene and keeps a static instance that the static helpers route
 * through. It holds the editor node list and a per-type registry of identifiable items, and it
 * connects gesture events, node popups, click-to-connect, cloning, saving and loading. Every edit
 * goes through AlterChange, which marks the project unsaved, enables the save button and records
 * an undo step. Load clears all state and sets isLoading so that rebuilding nodes neither records
 * changes nor opens popups. Awake must run before any static member is used, because most of them
 * dereference instance without a null check.
 */
using JSON;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using Unity.Mathematics;
using UnityEngine.SceneManagement;
using LevelEditor;

public class LogicEditorManager : MonoBehaviour {

    /// <summary>
    /// Signature of the callback stored by PickConnection; SelectNode invokes it with the new edge
    /// once a click-to-connect succeeds.
    /// </summary>
    public delegate void EdgeConnected(LogicNodeDrawer.Edge edge);

    /// <summary>
    /// Components are given as 0-255 values and divided by 255 into Unity's 0-1 range. SetupAmbient
    /// pushes them to shaders only in Awake, so later changes take effect only on the next Awake.
    /// </summary>
    public Color colorBackLight = new Color(56, 70, 79, 0) / 255;
    public Color colorBottomLight = new Color(56, 70, 79, 0) / 255;

    [SerializeField]
    Transform holder;

    [SerializeField]
    GameObject ui;

    [SerializeField]
    LogicEditorNodeInspector inspector;

    [SerializeField]
    LogicEditorNodePopupInspector nodePopup;

    [SerializeField]
    GameObject connectInfo;

    [SerializeField]
    GameObject cloneInfo;

    [SerializeField]
    Button btnSave;

    [SerializeField]
    LogicEditorUndo undo;

    [SerializeField]
    GameObject dialogSave;

    [SerializeField]
    MUI_click_ShowHideObjects showHideEditor;

    [SerializeField]
    LevelEditorTestingSaver dialogSaveLastGame;

    [SerializeField]
    MUI_Scroll scrollLogic;
    [SerializeField]
    ZoomMap zoomLogic;

    public LogicNodeDrawer drawer;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Only GetNodes and IsValid check it for null; other
    /// static members throw when no editor is in the scene.
    /// </summary>
    private static LogicEditorManager instance;

    /// <summary>
    /// Every editor node created through AddNode, CloneNode or CreateEditorNote is appended here.
    /// Load focuses the view on the last entry.
    /// </summary>
    private List<LogicEditorNode> nodes = new List<LogicEditorNode>();
    /// <summary>
    /// Registries keyed by item type, after ParseType maps subclasses to their parent. __Clear
    /// refills them through InitItems. The indexer lookups used below throw for a type that was
    /// never initialised.
    /// </summary>
    private Dictionary<Type, IIdentifiableItem> identifiableItems = new Dictionary<Type, IIdentifiableItem>();
    /// <summary>
    /// Empty means Awake did not switch the language, so OnDestroy has nothing to restore.
    /// </summary>
    private string restoreLanguage = "";
    /// <summary>
    /// The node whose popup was last shown; ProcessNodeAction always acts on this node.
    /// </summary>
    public static LogicEditorNode CurrentNode { get; private set; }

    void Awake () {

        // The editor works in the default language; the previous language code is kept so
        // OnDestroy can switch back to it.
        if (Trl.GetCurrentLanguageCode() != Trl.defaultLang) {
            restoreLanguage = Trl.GetCurrentLanguageCode();
            Trl.SetLanguage(Trl.defaultLang, false);
        }

        // Must be assigned before Clear, because Clear reaches the state through the static
        // instance.
        instance = this;
        groupCloning = new GroupCloning(this, drawer);
        Clear();
        EnableNodeSelection();

        LevelEditorGestureHandler.OnMove += HandleMove;
        LevelEditorGestureHandler.OnLeaveMovable += HandleLeaveMovable;
        LevelEditorGestureHandler.OnBeginMove += HandleBeginMove;

        SetupAmbient();

    }

    /// <summary>
    /// The UI starts hidden. When the scene is entered back from a test play, the project is
    /// reloaded with IsLoadingAfterTesting raised only for the duration of that Load call, and the
    /// dialog for the last test game is shown.
    /// </summary>
    void Start() {        
        ui.SetActive(false);
        if (Project.IsTesting) {
            Project.IsTesting = false;
            Project.IsLoadingAfterTesting = true;
            Project.Load(Project.Current.ID);
            dialogSaveLastGame.gameObject.SetActive(true);
            Project.IsLoadingAfterTesting = false;
        }
    }

    /// <summary>
    /// Set on application quit so that OnDestroy skips restoring the language during shutdown.
    /// </summary>
    bool quitting;
    void OnApplicationQuit() {
        quitting = true;
    }
    /// <summary>
    /// Moves are ignored while the editor UI is hidden. Screen positions are converted to
    /// holder-local coordinates before the movable receives them.
    /// </summary>
    private void HandleMove(IMovable movable, Vector2 position) {
        if (!ui.activeInHierarchy) return;
        if (movable != null) movable.OnMove(CalculatePosition(position));
    }
    /// <summary>
    /// The end of each drag counts as one edit, so every move becomes a separate undo step.
    /// </summary>
    private void HandleLeaveMovable(IMovable movable) {
        AlterChange();
    }
    private void HandleBeginMove(IMovable movable) {
        nodePopup.HideImmedietly();
    }
    void OnDestroy () {
        LevelEditorGestureHandler.OnMove -= HandleMove;
        LevelEditorGestureHandler.OnLeaveMovable -= HandleLeaveMovable;
        LevelEditorGestureHandler.OnBeginMove -= HandleBeginMove;
        DisableNodeSelection();
        instance = null;
        // The language is restored only if Awake changed it and the application is not shutting
        // down.
        if (!quitting && restoreLanguage.Length > 0) Trl.SetLanguage(restoreLanguage, false);
    }

    /// <summary>
    /// These are global shader values, so they affect every material in the scene, not only the
    /// editor's.
    /// </summary>
    void SetupAmbient() {

        Shader.SetGlobalColor("_lightAmbient", colorBackLight);
        Shader.SetGlobalColor("_lightAmbientBottom", colorBottomLight);
        Shader.SetGlobalFloat("_FogStart", 1000f);
        Shader.SetGlobalFloat("_FogLength", 10000f);
        Shader.SetGlobalFloat("_FogHeight", 100f);

    }

    public void DisableNodeSelection() {
        LevelEditorGestureHandler.OnSelect -= OnSelectNode;
    }
    public void EnableNodeSelection() {
        // Removing first stops the handler from being subscribed twice when this is called
        // repeatedly; removing a handler that is not subscribed does nothing.
        DisableNodeSelection();
        LevelEditorGestureHandler.OnSelect += OnSelectNode;
    }

    void Update() {
        // Unscaled time keeps shader animation running even when Time.timeScale is 0.
        Shader.SetGlobalFloat("_EditorTime", Time.unscaledTime);
        HandleShortcuts();
    }
    /// <summary>
    /// Places a pending clone. The first finger-up after BeginClone is skipped, since it is the tap
    /// that chose Clone. Drags and taps over UI objects are ignored, and the next plain tap on the
    /// canvas places the copy.
    /// </summary>
    void LateUpdate() {
        if (cloneSource != null && MUI_Input.WasNowFingerUp()) {
            if (waitNextCloneFrame) {
                waitNextCloneFrame = false;
                return;
            }
            if (MUI_Input.WasDragging()) return;
            if (MUI_Input.MUIObject != null) return;
            CloneAtPosition(MUI_Input.GetFingerPosition());
        }
    }

    /// <summary>
    /// False while a test play is flagged, even if the editor object still exists.
    /// </summary>
    public static bool IsValid() {
        return instance != null && !Project.IsTesting;
    }

    internal void Exit() {
        Project.IsTesting = false;
        Player.LoadCurrentCampaign();
        SceneManager.LoadScene("menu");
    }

    internal void DiscardChanges() {
        Project.Load(Project.Current.ID);
    }

    internal void HandleShortcuts() {
        if (!ui.activeInHierarchy) return;
        // Redo is Ctrl+Y or Ctrl+Shift+Z. It is tested first so that Ctrl+Shift+Z never also
        // triggers the plain Ctrl+Z undo in the else branch. Ctrl+S is checked separately and can
        // fire in the same frame.
        if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && Input.GetKeyDown(KeyCode.Y) ||
            (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) && Input.GetKeyDown(KeyCode.Z)) {
            undo.Redo();
        } else if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
            if (Input.GetKeyDown(KeyCode.Z)) undo.Undo();
        }

        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
            if (Input.GetKeyDown(KeyCode.S)) Save();
        }
    }

    /// <summary>
    /// Returns the live list rather than a copy; callers that change it change the editor's state.
    /// </summary>
    public static List<LogicEditorNode> GetNodes() {
        if (instance == null) return null;
        return instance.nodes;
    }

    /// <summary>
    /// Static, so the state is shared across scene reloads. AlterChange clears it, while SaveAll
    /// and a non-undo Load set it again.
    /// </summary>
    private static bool saved = true;
    private static float lastChangeTime;
    private const float saveTimeDelay = 5f;
    /// <summary>
    /// Node ids below this count mark the starting nodes that IsInitialNode protects from group
    /// deletion.
    /// </summary>
    private const int InitialNodesCountStandard = 3;
    private const int InitialNodesCountSocial = 3;

	/// <summary>
	/// The single funnel for edits. Because it registers an undo snapshot on every call, calling it
	/// several times for one user action creates several undo steps.
	/// </summary>
	public static void AlterChange() {
		saved = false;
		lastChangeTime = Time.unscaledTime;
		instance.btnSave.Toggle(true);
		instance.undo.RegisterUndo();
	}
	
    /// <summary>
    /// A rename also refreshes the titles of nodes that reference the renamed item. The edited
    /// node's own title is updated in every case.
    /// </summary>
    public static void AlterChange(LogicEditorNode node, NodeDirtyFlags flags) {
        AlterChange();
        if ((flags & NodeDirtyFlags.Name) > 0) {
            if (node.LogicRef is ILogicIdentifiable identifiable) IdentifiableNameChanged(identifiable);
        }
        node.UpdateTitle();
    }

    public static void Clear() {
        instance.__Clear();
    }
    /// <summary>
    /// Disposes all nodes and resets selection, connection picking and the registries. InitItems
    /// must follow identifiableItems.Clear, because adding a type twice throws. Notes start
    /// numbering at 10, chapters at 1 and all other types at 0.
    /// </summary>
    void __Clear() {
        for (int i = 0; i < nodes.Count; i++) nodes[i].Dispose();
        nodes.Clear();
        drawer.Clear();
        isLoading = false;
        identifiableItems.Clear();
        lastChangeTime = Time.unscaledDeltaTime;
        saved = true;
        CurrentNode = null;
        nodeToConnect = null;
        clickConnectionCallback = null;
        clickConnectionColor = new Color();
        
        InitItems<A_CreateFleet>();
        InitItems<A_CreateJumpgate>();
        InitItems<A_Create_Space_Station>();
        InitItems<A_Create_Ground_Station>();
        InitItems<A_QuestLog_Add>();
        InitItems<A_Dialoque>();
        InitItems<LogicNationName>();
        InitItems<LogicEditorNode>();
        InitItems<LogicEditorNoteNode>(10);
        InitItems<A_BeginChapter>(1);

        PathValidator.rootSynced = false;
    }

    /// <summary>
    /// The fallback used by Load when deserialization fails: star system S0, an empty nation
    /// config, no dialogs and the three starter nodes.
    /// </summary>
    void SetDefaultConfig() {
        SpaceMap.SetDefaultStarSystem("S0");
        LogicEditorNationConfig.Load("");
        LogicEditorDialogs.Clear();
        SetDefaultNodes();
    }

    /// <summary>
    /// Builds the starter chain A -&gt; C -&gt; B on the row y = 1. With a spacing of 3, A sits at
    /// x = -2, C at x = 1 and B at x = 4. A creates the player fleet "Alfa", C puts the player at
    /// that fleet in system S0, and B gives the player an interceptor. The nodes from AddNode(0)
    /// are treated as action nodes by CreateActionNode below.
    /// </summary>
    void SetDefaultNodes() {

        const float nodes_dist_x = 3f;
        const float nodes_dist_y = 1f;

        var nodeA = AddNode(0);
        var nodeB = AddNode(0);
        var nodeC = AddNode(0);
        nodeA.transform.localPosition = new Vector3(-2f, nodes_dist_y);
        nodeC.transform.localPosition = new Vector3(-2f + 1 * nodes_dist_x, nodes_dist_y);
        nodeB.transform.localPosition = new Vector3(-2f + 2 * nodes_dist_x, nodes_dist_y);
        drawer.ConnectNodes(nodeA, nodeC, new Color(), true);
        drawer.ConnectNodes(nodeC, nodeB, new Color(), true);

        var createFleet = CreateActionNode<A_CreateFleet>(nodeA);
        var playerAddShip = CreateActionNode<PlayerAddGroupShip>(nodeB);
        var setPosition = CreateActionNode<A_SetPlayerPosition>(nodeC);
        // The same index is used as the fleet's SystemID and to build the star system key "S0".
        var defaultStarSystem = 0;
        createFleet.fleetName = "Alfa";
        createFleet.createAtLocation = "P3_o";
        createFleet.nation = eNation.player;
        createFleet.ships = new eShip[] { eShip.frigate };
        createFleet.count = new int[] { 1 };
        createFleet.models = new int[] { 1 };
        ((ILogicLocalizable)createFleet).SystemID = defaultStarSystem;

        playerAddShip.items.Add(new LogicActionAddPlayerShipNow
        {
            ship = ePlayerShip.P_interceptor_A
        });

        // Copying the identifier links the set-position action to the fleet created by node A.
        setPosition.Identifying = createFleet.Identifying;
        setPosition.starSystemID = "S" + defaultStarSystem;

        nodeA.UpdateTitle();
        nodeA.UpdateIcon();
        nodeB.UpdateTitle();
        nodeB.UpdateIcon();
        nodeC.UpdateTitle();
        nodeC.UpdateIcon();
    }

    #region Logic Items

    public T CreateActionNode<T>(LogicEditorNode node) where T : LogicAction {
        return (T)CreateActionNode(node, typeof(T));
    }

    /// <summary>
    /// Stores the new action on the node's ActionNode, registers it when it is identifiable, and
    /// relinks the node's identifiable. It records a change unless a load is in progress.
    /// </summary>
    public LogicAction CreateActionNode(LogicEditorNode node, Type type) {
        var action = ((node.node as ActionNode).action = LogicAction.Create(type, node));
        node.UpdateIcon();
        if (action is ILogicIdentifiable identifiable) AddItem(identifiable);
        UpdateIdentifiable(node);
		if (!isLoading) AlterChange();
        return action;
    }

    /// <summary>
    /// Recomputes which identifiable item a node refers to. For an action node this is the action
    /// itself when it is identifiable, otherwise the item named by its Identifying string. For a
    /// condition node, every registry is searched for the condition's id and the first match in
    /// dictionary order wins. During loading it returns before the title update and the change
    /// record; skipChange lets cloning avoid the extra undo step.
    /// </summary>
    static public void UpdateIdentifiable(LogicEditorNode node, bool skipChange = false) {

        node.node.logicIdentifiable = null;

        if (node.node.type == Node.Type.Action) {

            LogicAction logic = (node.node as ActionNode).action;
            if (logic is ILogicIdentifiable identifiable) {
                node.node.logicIdentifiable = (identifiable);
            } else if (logic is ILogicNodeIdentifying identifying) {
                node.node.logicIdentifiable = GetItem(identifying);
            }
        } else {
            ConditionNode conditionNode = (node.node as ConditionNode);
            foreach (KeyValuePair<Type, IIdentifiableItem> entry in instance.identifiableItems) {
                if (entry.Value.TryGetItem(conditionNode.condition.id, out ILogicIdentifiable identifiable)) {
                    node.node.logicIdentifiable = identifiable;
                    break;
                }
            }
        }

        if (instance.isLoading) return;
        node.UpdateTitle();
        if (skipChange) return;
        AlterChange();
    }

    #endregion

    #region Node Popup

    void OnSelectNode(LogicEditorNode node) {
        SelectNode(node);
    }

    /// <summary>
    /// Ignored while the UI is hidden or a clone is pending. Group nodes always open their popup
    /// and never take part in connection picking. In pick mode, tapping the source node cancels
    /// picking. Tapping another node tries to add an edge: on success the popup is shown for the
    /// source node, because the local function captures the reassigned node variable; on failure no
    /// popup opens. newNode skips picking, so a just-added node does not connect by itself.
    /// </summary>
    void SelectNode(LogicEditorNode node, bool newNode = false) {

        // Tapping the already current node while its popup is open opens the inspector instead of
        // showing the popup again.
        void ShowPopup() {
            if (CurrentNode == node && nodePopup.gameObject.activeSelf) {
                ProcessNodeAction(NodeOpenAction.View);
                return;
            }
            NodePopup(node, newNode);
        }

        if (!ui.activeInHierarchy) return;
        if (cloneSource != null) return;
        if (node.GetType() == typeof(LogicEditorGroupNode)) {
            ShowPopup();
            return;
        }

        if (nodeToConnect != null && !newNode) {
            if (nodeToConnect == node) {
                DisablePickConnection();
            } else {
                LogicNodeDrawer.Edge edge = _ConnectNodes(nodeToConnect, node);
                if (edge != null) {
                    node = nodeToConnect;
                    clickConnectionCallback?.Invoke(edge);
                    DisablePickConnection();
                    AlterChange();
                    LogicNodeDrawer.RecolorEdges();
                } else {
                    return;
                }
            }
        }

        ShowPopup();
    }

    void NodePopup(LogicEditorNode node, bool newNode) {
        CurrentNode = node;
        nodePopup.Show(node, newNode);
    }

    void ShowInspector(LogicEditorNode node) {
        if (!ui.activeInHierarchy) return;
        inspector.Show(node);
    }

    public enum NodeOpenAction {
        View,
        Delete,
        Clone
    }
    /// <summary>
    /// Group and note nodes are dispatched by runtime type first; anything else is handled as a
    /// logic node. Delete hides the popup, removes the node, and also cancels a pending connection
    /// if this node was its source.
    /// </summary>
    public static void ProcessNodeAction(NodeOpenAction action) {
        switch (CurrentNode) {
            case LogicEditorGroupNode _:
                ProcessGroupNodeAction(action);
                return;
            case LogicEditorNoteNode _:
                ProcessNoteNodeAction(action);
                return;
        }
        
        if (action == NodeOpenAction.View) {
            instance.ShowInspector(CurrentNode);
        } else if (action == NodeOpenAction.Delete) {
            instance.nodePopup.Hide();
            RemoveNode(CurrentNode);
            // This comparison must happen before CurrentNode is cleared on the next line.
            if (CurrentNode == instance.nodeToConnect) instance.nodeToConnect = null;
            CurrentNode = null;
            UpdateNodePopup();
            AlterChange();
        } else if (action == NodeOpenAction.Clone) {
            instance.BeginClone();
        }
    }
    /// <summary>
    /// View expands the group. Delete is refused with an alert when any member is a starting node;
    /// otherwise the group is destroyed and its visible node removed.
    /// </summary>
    static void ProcessGroupNodeAction(NodeOpenAction action) {
        instance.nodePopup.Hide();
        LogicEditorGroupNode groupNode = (LogicEditorGroupNode)CurrentNode;
        if (action == NodeOpenAction.View) {
            NodeGroupUtility.Expand(groupNode.nodeGroup);
            AlterChange();
        } else if (action == NodeOpenAction.Delete) {
            foreach (var node in groupNode.nodeGroup.nodes) {
                if (IsInitialNode(node)) {
                    LevelEditorAlert.ShowMessage(Trl.Get("tNodeExceptionRemoveGroupPrimary"));
                    return;
                }
            }

            NodeGroupUtility.DestroyGroup(groupNode.nodeGroup);
            RemoveVisibleNode(CurrentNode);
            LogicNodeDrawer.RecolorEdges();
            CurrentNode = null;
            UpdateNodePopup();
            AlterChange();

        } else if (action == NodeOpenAction.Clone) {
            instance.BeginClone();
        }
    }
    static void ProcessNoteNodeAction(NodeOpenAction action) {
        instance.nodePopup.Hide();
        LogicEditorNoteNode noteNode = (LogicEditorNoteNode)CurrentNode;
        if (action == NodeOpenAction.View) {
            LevelEditorInspector.Find<LE_EditorNoteWindow>().Show(noteNode);
        } else if (action == NodeOpenAction.Delete) {
            RemoveEditorNote(noteNode);
            CurrentNode = null;
            AlterChange();
            UpdateNodePopup();
        } else if (action == NodeOpenAction.Clone) {
            instance.BeginClone();
        }
    }

    public static void UpdateNodePopup(LogicEditorNode selNode = null) {
        instance.nodePopup.UpdatePopup(selNode);
    }
    void UpdateNodePopupCall() {
        UpdateNodePopup();
    }

    #endregion

    #region Clonation

    /// <summary>
    /// Arms clone mode. LateUpdate then places the copy at the next qualifying tap, and SelectNode
    /// ignores taps until then.
    /// </summary>
    void BeginClone() {
        cloneSource = CurrentNode;
        waitNextCloneFrame = true;
    }

    public void CancelClone() {
        cloneSource = null;
        cloneInfo.SetActive(false);
    }

    bool waitNextCloneFrame;

    LogicEditorNode cloneSource;

    /// <summary>
    /// Converts the tap to holder space and snaps it to the grid. A group is cloned through
    /// GroupCloning. A single node is detached from its source's group, then checked again against
    /// group bounds at its new position.
    /// </summary>
    void CloneAtPosition(Vector3 pos) {
        pos = SnapToGrid.Snap(CalculatePosition(pos));
        if (cloneSource is LogicEditorGroupNode groupNode) {
            groupCloning.CloneGroup(groupNode, pos);
            AlterChange();
        } else {
            LogicEditorNode node = CloneNode(cloneSource, pos);
            node.nodeGroup = null;
            NodeGroupUtility.CheckNodeWithinGroup(node);
            AlterChange();
        }
        CancelClone();
    }
    GroupCloning groupCloning;

    /// <summary>
    /// Copies a single note or logic node to pos. An action is deep-copied with the new node as
    /// owner, registered when identifiable, and given an extra CloneFrom step when it is clonable.
    /// A dialogue question cloned on its own gets both its yes and no activation targets reset to
    /// 0; group cloning passes group = true to keep them.
    /// </summary>
    public LogicEditorNode CloneNode(LogicEditorNode source, Vector3 pos, bool group = false) {


        if (source is LogicEditorGroupNode) throw new Exception("Groups cannot be cloned with this method");

        LogicEditorNode.Type t;
        if (source is LogicEditorNoteNode) {
            t = LogicEditorNode.Type.Note;
        } else if (source.node.type == Node.Type.Action) {
            t = LogicEditorNode.Type.Action;
        } else {
            t = LogicEditorNode.Type.Condition;
        }

        LogicEditorNode node = drawer.CreateNode(t, pos);
        if (node.IsLogicNode()) {

            if (source.node.type == Node.Type.Action) {
                ActionNode actionNode = node.node as ActionNode;
                actionNode.action = ((LogicAction)source.LogicRef).DeepCopy(node);
                if (actionNode.action is ILogicIdentifiable identifiable) AddItem(identifiable);
                if (actionNode.action is ILogicClonable clonable) clonable.CloneFrom(source.LogicRef);
                if (!group) if (actionNode.action is A_Dialoque_Question dialogQ) dialogQ.activateNodeNo = dialogQ.activateNodeYes = 0;
                node.node = actionNode;
            } else if (source.node.type == Node.Type.Condition) {
                ConditionNode conditionNode = node.node as ConditionNode;
                conditionNode.condition = ((LogicCondition)source.LogicRef).Copy(node);
                node.node = conditionNode;
            }
        } else {
            if (node is LogicEditorNoteNode noteNode) {
                noteNode.CloneFrom((LogicEditorNoteNode)source);
                node.UpdateTitle();
            }
        }
        // Registers and lists the node, then relinks the identifiable without recording a change;
        // callers such as CloneAtPosition record it themselves.
        AddItem(node);
        nodes.Add(node);
        node.UpdateIcon();
        if (node.IsLogicNode()) UpdateIdentifiable(node, true);
        return node;
    }

    #endregion

    /// <summary>
    /// An id of -1 means the node has no id and is never a starting node. Otherwise, with a count
    /// of 3, ids 0, 1 and 2 are starting nodes and id 3 is not. When no project is loaded, the
    /// social count is used.
    /// </summary>
    public static bool IsInitialNode(LogicEditorNode node) {
        if (node.id == -1) return false;
        return node.id < (Project.Current != null && (Project.Current.campaignData.type == Campaign.Type.Standard) ? InitialNodesCountStandard : InitialNodesCountSocial);
    }

    /// <summary>
    /// Compares exact types, so an edge counts as a group edge only when one end is exactly
    /// LogicEditorGroupNode.
    /// </summary>
    public static bool IsGroupEdge(LogicNodeDrawer.Edge edge) {
        return edge.from.GetType() == typeof(LogicEditorGroupNode) || edge.to.GetType() == typeof(LogicEditorGroupNode);
    }

    /// <summary>
    /// Converts this object's world position into holder-local space by subtracting the holder
    /// position and dividing by its x scale. For example, (3,2) minus (1,0) at scale 2 gives (1,1).
    /// The result is then snapped and shifted by half a cell. The new node is selected as new
    /// unless a load or a connection pick is in progress.
    /// </summary>
    public LogicEditorNode AddNode(int t) {
        float3 pos = base.transform.position - holder.position;
        pos /= holder.lossyScale.x;
        pos.z = 0;
        pos = SnapToGrid.Snap(pos);
        pos += new float3(0.5f, 0.5f, 0);
        LogicEditorNode node = drawer.CreateNode((LogicEditorNode.Type)t, pos);
        AddItem(node);
        nodes.Add(node);
        PathValidator.rootSynced = false;

        if (!isLoading && nodeToConnect == null)
            SelectNode(node, true);

        return node;
    }

    public void AddNote() {
        float3 pos = base.transform.position - holder.position;
        pos /= holder.lossyScale.x;
        pos.z = 0;
        pos = SnapToGrid.Snap(pos);
        pos += new float3(0.5f, 0.5f, 0);
        CreateEditorNote(pos);
    }
 
    /// <summary>
    /// Notes are taken straight from the pool rather than from the drawer, and they go into the
    /// registries and the node list like other nodes.
    /// </summary>
    public static LogicEditorNoteNode CreateEditorNote(Vector3 pos) {
        LogicEditorNoteNode noteNode = (LogicEditorNoteNode)LogicEditorNodePool.Get(LogicEditorNode.Type.Note);
        noteNode.transform.localPosition = pos;
        AddItem(noteNode);
        instance.nodes.Add(noteNode);
        return noteNode;
    }

    /// <summary>
    /// Unregisters the node, lets its logic react to the removal, unregisters an identifiable
    /// action, and finally removes the drawing. The path validator is marked unsynced so it
    /// rebuilds.
    /// </summary>
    public static void RemoveNode(LogicEditorNode node) {

        RemoveItem(node);
        instance.nodes.Remove(node);

        node.LogicRef.NodeRemoved();
        if (node.node is ActionNode actionNode) if (actionNode.action is ILogicIdentifiable identifiable) RemoveItem(identifiable);


        RemoveVisibleNode(node);
        PathValidator.rootSynced = false;
    }

    public static void RemoveEditorNote(LogicEditorNoteNode note) {
        RemoveItem(note);
        instance.nodes.Remove(note);
        RemoveVisibleNode(CurrentNode);
    }

    public static void RemoveVisibleNode(LogicEditorNode node) {
        instance.drawer.RemoveNode(node);
    }

    #region Saving / Loading

    public void Save() {
        SaveAll();
    }

	/// <summary>
	/// Asks through the save dialog only for an unsaved, writable project; otherwise it closes the
	/// editor at once.
	/// </summary>
	public void CloseEditor() {
        if (!saved && Project.Current != null && !Project.Current.ReadOnly) {
            dialogSave.SetActive(true);
        } else {
            showHideEditor.Click();
        }
    }

	/// <summary>
	/// Skipped for read-only projects and while loading. It serializes the drawer's node list and
	/// hands it to the project's logic auto-save.
	/// </summary>
	public static void SaveAll() {
		if (Project.Current.ReadOnly) return;
		if (instance.isLoading) return;
		saved = true;
		Project.Current.AutoSaveLogic(instance.GetSave());
		Debug.Log("-- Logic saved");				
		instance.btnSave.Toggle(false);
	}

    public JSONObject GetSave() {
        return LogicEditorSerializer.Save(instance.drawer.GetNodes());
    }
    

    /// <summary>
    /// A normal load clears undo history, marks the project saved, and registers the loaded graph
    /// as the first undo step. An undo restore keeps the history and marks the project unsaved.
    /// isLoading covers both deserialization and the default fallback, so neither records changes.
    /// </summary>
    public static void Load(JSONObject save, bool isUndo = false) {
        
        Clear();
        
        if (!isUndo) {
            instance.btnSave.Toggle(false);
            instance.undo.Clear();
            saved = true;
        } else {
            instance.btnSave.Toggle(true);
            saved = false;
        }

        // Read-only projects get no save button.
        instance.btnSave.gameObject.SetActive(!Project.Current.ReadOnly);
      
        instance.isLoading = true;
        if (LogicEditorSerializer.Load(save, instance)) {
            // The start star system comes from the first set-player-position action in node order
            // and defaults to S0 when there is none.
            string startStarSystemID = "S0";
            foreach (var n in instance.nodes) {
                if (n.node is ActionNode actionNode) {
                    if (actionNode.action is A_SetPlayerPosition setPosNode) {
                        startStarSystemID = setPosNode.starSystemID;
                        break;
                    }
                }
            }
            SpaceMap.SetDefaultStarSystem(startStarSystemID);
            LogicNodeDrawer.UpdateLineMakerData();
            LogicNodeDrawer.RecolorEdges();
			UpdateFleetSelection();
        } else {
            instance.SetDefaultConfig();
        }
        instance.isLoading = false;

        LogicEditorNode focusNode = null;
        if (instance.nodes != null && instance.nodes.Count > 0) focusNode = instance.nodes[instance.nodes.Count - 1];
        Project.Current.LoadNotes();
        NodeGroupUtility.InitNodeGroups();

        if (!isUndo) instance.undo.RegisterUndo();

        //Scroll to the last node
        instance.zoomLogic.Reset();
        // If the last node is hidden inside a collapsed group, the view scrolls to the group's
        // node instead.
        if (focusNode != null && !focusNode.IsVisible && focusNode.nodeGroup != null) focusNode = focusNode.nodeGroup.editorNode;
        if (focusNode != null && focusNode.IsVisible) {
            instance.scrollLogic.ScrollTo(focusNode.transform.localPosition.x, focusNode.transform.localPosition.y);
        } else {
            instance.scrollLogic.ResetScroll();
        }

    }

    /// <summary>
    /// Counts, per fleet id, select actions in x and unselect actions in y across the whole graph,
    /// regardless of execution order. A fleet stays map-selected only when selects outnumber
    /// unselects: 2 and 1 adds it, while 1 and 1 removes it. int2 is a struct, so each updated
    /// count is written back into the dictionary.
    /// </summary>
    static void UpdateFleetSelection() {
        Dictionary<string, int2> records = new Dictionary<string, int2>();
        foreach (var n in GetNodes()) {
            if (n.node is ActionNode actionNode) {
                A_SelectFleet selectFleet = actionNode.action as A_SelectFleet;
                A_UnselectFleet unselectFleet = actionNode.action as A_UnselectFleet;
                if (selectFleet != null) {
                    if (records.TryGetValue(selectFleet.fleetID, out int2 counts)) {
                        counts.x++;
                        records[selectFleet.fleetID] = counts;
                    } else {
                        records.Add(selectFleet.fleetID, new int2(1,0));
                    }
                } 
                if (unselectFleet != null) {
                    if (records.TryGetValue(unselectFleet.fleetID, out int2 counts)) {
                        counts.y++;
                        records[unselectFleet.fleetID] = counts;
                    } else {
                        records.Add(unselectFleet.fleetID, new int2(0, 1));
                    }
                }
            }
        }
        foreach (var kvp in records) {
            if (kvp.Value.x > kvp.Value.y) {
                FleetMapSelection.Add(kvp.Key);
            } else {
                FleetMapSelection.Remove(kvp.Key);
            }
        }
    }

    #endregion

    /// <summary>
    /// Converts a screen point to world space with the input camera, applies the same offset and
    /// holder scale as AddNode, and drops z.
    /// </summary>
    public static float3 CalculatePosition(Vector3 tapPos) {
        Vector3 pos = MUI_Input.GetCamera().ScreenToWorldPoint(tapPos);
        pos += instance.transform.position - instance.holder.position;
        pos /= instance.holder.lossyScale.x;
        pos.z = 0;
        return pos;
    }

    /// <summary>
    /// Only the x component of the holder's scale is used, for both axes.
    /// </summary>
    public static Vector2 MultiplyDrag(Vector2 drag) {
        return drag / instance.holder.lossyScale.x;
    }

    /// <summary>
    /// Flags testing so that Start reloads the project on return. A game with time below 1 starts
    /// in the intro scene if the campaign has intro lines, otherwise in the mission; a later game
    /// starts at the base when docked, otherwise in the mission.
    /// </summary>
    internal void Play() {
        Project.IsTesting = true;

        Campaign.SetCurrent(Project.Current.ID);
        Player.Init();

        string scene;
        if (Player.GetTime() < 1) {
            string[] intro = CampaignLocalization.GetIntro(Project.Current.ID);
            if (intro != null && intro.Length > 0) {
                scene = "intro";
            } else {
                scene = "mission";
            }
        } else if (Player.IsDockedToBase()) {
            scene = "base";
        } else {
            scene = "mission";
        }

        MUI_click_LoadScene_Fade.LoadScane(scene, 1f, false);
    }

    #region Utils

    /// <summary>
    /// Refreshes the title of every logic node that has a linked identifiable and for which
    /// LogicHelper returns a non-null list.
    /// </summary>
    static void IdentifiableNameChanged(ILogicIdentifiable identifiable) {
        for (int i = instance.nodes.Count - 1; i >= 0; i--) {
            if (instance.nodes[i].IsLogicNode() && instance.nodes[i].node.logicIdentifiable != null) {
                ILogicIdentifiable[] ids = LogicHelper.GetIdentifiable(instance.nodes[i].node);
                if (ids != null) {
                    for (int j = 0; j < ids.Length; j++) {
                        if (ids[j] == identifiable) break;
                    }
                    instance.nodes[i].UpdateTitle();
                }
            }
        }
    }
    public static GameObject GetGameObject() {
        return instance.gameObject;
    }

    /// <summary>
    /// Returns null without connecting when either end is not a logic node.
    /// </summary>
    public static LogicNodeDrawer.Edge ConnectNodes(LogicEditorNode from, LogicEditorNode to) {
        if (!from.IsLogicNode() || !to.IsLogicNode()) return null;
        LogicNodeDrawer.Edge edge = instance._ConnectNodes(from, to);
        AlterChange();
        return edge;
    }
    /// <summary>
    /// A node-activate action keeps a single target, so connecting it to a different node first
    /// breaks its old edge. The edge is coloured green or red by setTo, which overwrites the picked
    /// colour. When the drawer rejects the edge, a translated alert is shown, the activate target
    /// is reset to 0, and null is returned.
    /// </summary>
    public LogicNodeDrawer.Edge _ConnectNodes(LogicEditorNode from, LogicEditorNode to) {
        ILogicEntity logic = from.LogicRef;
        try {
            if (logic is A_Node_Activate btn) {
                if (btn.id != 0 && btn.id != to.id) BreakConnection(from, GetItem<LogicEditorNode>(btn.id));
                btn.id = to.id;
                clickConnectionColor = btn.setTo ? Color.green : Color.red;
                
            }
            return drawer.ConnectNodes(from, to, clickConnectionColor);
        } catch (LogicNodeDrawer.ConnectionException e) {
            LevelEditorAlert.ShowMessage(Trl.Get(e.description));
            if (logic is A_Node_Activate btn2) btn2.id = 0;
        }
        return null;
    }

    public void DisablePickConnection() {
        nodeToConnect = null;
        connectInfo.SetActive(false);
    }
    private bool isLoading;
    private LogicEditorNode nodeToConnect;
    private Color clickConnectionColor;
    private EdgeConnected clickConnectionCallback;

    /// <summary>
    /// Enters pick mode; the next node tap in SelectNode completes the edge and calls the callback.
    /// </summary>
    public static void PickConnection(LogicEditorNode node, 
        Color edgeColor = new Color(), 
        EdgeConnected callback = null) {
        instance.connectInfo.SetActive(true);
        instance.nodeToConnect = node;
        instance.clickConnectionColor = edgeColor;
        instance.clickConnectionCallback = callback;

    }

    /// <summary>
    /// Does nothing when the two nodes share no edge.
    /// </summary>
    public static void BreakConnection(LogicEditorNode n1, LogicEditorNode n2) {
        int edgeIndex = instance.drawer.FindConnectingEdgeIndex(n1, n2);
        if (edgeIndex == -1) return;
        instance.drawer.RemoveEdgeOfIndex(edgeIndex, true);
    }

    public static void RemoveConnectingNodes(LogicEditorNode node) {
        instance.drawer.RemoveConnectingNodes(node);
    }

    private void InitItems<T>(int startId = 0) where T : ILogicIdentifiable {
        identifiableItems.Add(typeof(T), new IdentifiableItem<T>(startId));
    }

    /// <summary>
    /// Subclasses listed here share their parent's registry, and therefore its id sequence.
    /// Matching uses the simple type name.
    /// </summary>
    private static Type ParseType(Type type) {//For subclasses, to be same as parent
        switch (type.Name) {
            case "A_Dialoque_Question": return typeof(A_Dialoque);
            case "LogicActionCreateFleetAtFleet": return typeof(A_CreateFleet);
            default: return type;
        }
    }

    /// <summary>
    /// For mask types, the registry of the mask type is also raised to this item's ID, so later
    /// increments do not hand it out again.
    /// </summary>
    public static void RegisterItem(ILogicIdentifiable item) {
        instance.identifiableItems[ParseType(item.GetType())].Register(item);
        if (item is ILogicMaskType maskItem) {
            instance.identifiableItems[maskItem.MaskType].SetMax(item.GetID());
        }
    }

    /// <summary>
    /// Mask types draw a new ID from the mask type's counter and are then registered; all other
    /// types are added to their own registry.
    /// </summary>
    private static void AddItem<T>(T obj) where T : ILogicIdentifiable {
        if (obj is ILogicMaskType maskItem) {
            obj.SetID(instance.identifiableItems[maskItem.MaskType].Increment());
            RegisterItem(obj);
        } else {
            instance.identifiableItems[ParseType(obj.GetType())].Add(obj);
        }
    }

    public static void RemoveItem(ILogicIdentifiable obj) {
        instance.identifiableItems[ParseType(obj.GetType())].Remove(obj);
        UpdateNodePopup(null);
    }

    public static void ClearItems(Type type) {
        instance.identifiableItems[ParseType(type)].Clear();
    }

    /// <summary>
    /// Uses the registry for exactly T, without ParseType. A null or empty id gives the default
    /// value.
    /// </summary>
    public static T GetItem<T>(string id) where T : ILogicIdentifiable {
        if (string.IsNullOrEmpty(id)) return default;
        return (T)instance.identifiableItems[typeof(T)][id];
    }

    /// <summary>
    /// Searches every registry and returns the first match in dictionary order.
    /// </summary>
    public static ILogicIdentifiable GetItem(string id) {
        if (string.IsNullOrEmpty(id)) return null;
        foreach (KeyValuePair<Type, IIdentifiableItem> entry in instance.identifiableItems) {
            if (entry.Value.TryGetItem(id, out ILogicIdentifiable identifiable)) return identifiable;
        }
        return null;
    }

    public static T GetItem<T>(ILogicNodeIdentifying identifying) where T : ILogicIdentifiable {
        return (T)GetItem(identifying.Identifying);
    }

    /// <summary>
    /// Uses the exact registry after ParseType. For any other type, it searches the registries
    /// whose key type is assignable to it.
    /// </summary>
    public static ILogicIdentifiable GetItem(Type type, string id) {

        if (string.IsNullOrEmpty(id)) return null;
        type = ParseType(type);
        if (instance.identifiableItems.ContainsKey(type)) {
            return instance.identifiableItems[type][id];
        } else {
            foreach (KeyValuePair<Type, IIdentifiableItem> entry in instance.identifiableItems) {
                if (type.IsAssignableFrom(entry.Key))
                    if (entry.Value.TryGetItem(id, out ILogicIdentifiable identifiable))
                        return identifiable;
            }
            return null;
        }
    }

    /// <summary>
    /// The key is LogicHelper's prefix for T followed by the number; a prefix P with id 5 gives P5.
    /// Negative ids give the default value.
    /// </summary>
    public static T GetItem<T>(int id) where T : ILogicIdentifiable {
        if (id < 0) return default;
        string pid = LogicHelper.GetPID(typeof(T));
        return (T)instance.identifiableItems[typeof(T)][pid + id];
    }

    public static ILogicIdentifiable GetItem(ILogicNodeIdentifying identifying) {
        return GetItem(identifying.Identifying); 
    }

    public static List<T> GetItems<T>() where T : ILogicIdentifiable {
        return ((IdentifiableItem<T>)instance.identifiableItems[typeof(T)]).GetItems();
    }

    /// <summary>
    /// Splits the identifier on ':' and skips parts that parse as integers. Each remaining part is
    /// looked up in every registry. The array has one slot per part, found items fill it from the
    /// front in registry order, and unused slots stay null. For example, "F1:3" with F1 found gives
    /// [item, null].
    /// </summary>
    public static ILogicIdentifiable[] GetItems(ILogicNodeIdentifying identifying) {
        if (string.IsNullOrEmpty(identifying.Identifying)) return new ILogicIdentifiable[0];
        string[] ids = identifying.Identifying.Split(':');
        ILogicIdentifiable[] items = new ILogicIdentifiable[ids.Length];
        int i = 0;
        foreach (KeyValuePair<Type, IIdentifiableItem> entry in instance.identifiableItems) {
            for (int j = 0; j < ids.Length; j++) {
                if (!int.TryParse(ids[j], out int value) && entry.Value.TryGetItem(ids[j], out ILogicIdentifiable identifiable)) items[i++] = identifiable;
            }
        }
        return items;
    }

    /// <summary>
    /// Unlike GetItem(Type, string), this does not apply ParseType before looking for an exact
    /// registry.
    /// </summary>
    public static List<ILogicIdentifiable> GetItems(Type type) {
        if (instance.identifiableItems.ContainsKey(type)) {
            return instance.identifiableItems[type].GetItems();
        } else {
            List<ILogicIdentifiable> items = new List<ILogicIdentifiable>();
            foreach (KeyValuePair<Type, IIdentifiableItem> entry in instance.identifiableItems) {
                if (type.IsAssignableFrom(entry.Key)) items.AddRange(entry.Value.GetItems());
            }
            return items;
        }
    }

    public static bool HasAnyItemOf<T>() where T : ILogicIdentifiable {
        return instance.identifiableItems[typeof(T)].HasAnyItem();
    }

    #endregion
}
