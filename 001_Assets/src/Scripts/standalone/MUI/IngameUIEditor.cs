/*
 * Runs the in-game layout editor: while this object is active, moveable items are moved to an
 * editor layer the UI camera shows, and mouse or single-touch drags move them through the
 * customize component. Enabling records each item's active state and prepares regular mode.
 * Disabling undoes the editor's activation changes, restores the recorded states and saves
 * positions. Each mode shows its own item group with the common items and hides the other group.
 * Objects switched on or off for editing are tracked in two lists so the next PrepareItems(false)
 * reverses exactly those changes, and the static instance lets other code ask whether editing is
 * on.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class IngameUIEditor : MonoBehaviour 
{
    public IngameUICustomize customize;
    public CloudSave_Checkbox checkboxRegular;
    public CloudSave_Checkbox checkboxBackMode;

    public static IngameUIEditor instance;

    protected bool regular; // regular mode enabled, or backmode
    /// <summary>
    /// Resolved in Awake; prepared items move from the MUI layer to the UIEditor layer, and drag
    /// raycasts only hit UIEditor.
    /// </summary>
    protected int layerMUI;
    protected int layerUIEditor;
    protected LayerMask layerMaskUIEditor;

    /// <summary>
    /// Filled by PrepareShow(true) before editing changes anything and written back by
    /// PrepareShow(false).
    /// </summary>
    protected bool[] visibleItemsCommon;
    protected bool[] visibleItemsRegular;
    protected bool[] visibleItemsBackMode;

    public static bool IsEditing() 
    { 
        // Tests activeSelf only, so an active editor under an inactive parent still counts as
        // editing.
        if (instance != null && instance.gameObject.activeSelf)
            return true;
        return false;
    }

	void Awake() 
	{
        instance = this;

		layerMUI = LayerMask.NameToLayer("MUI");
		layerUIEditor = LayerMask.NameToLayer("UIEditor");
		layerMaskUIEditor = LayerMask.GetMask("UIEditor");
	}

    void OnDestroy()
    {
        instance = null;
    }

    void OnEnable()
    {
        // States are recorded before SetMode activates anything; fromShow skips the undo step
        // because nothing has been prepared yet.
        PrepareShow(true);
        SetMode(true, true);
    }

    void OnDisable()
    {
        // Undo runs before the restore, so the recorded active states have the final say.
        PrepareItems(false);
        PrepareShow(false);
        customize.Save();
        if (Message.IsVisible())
            Message.RepaintBkg(); // we forcedly deactivated gameobjects, so the message transparent buttons don't work anymore
    }

    void Update()
    {
        StepDrag();
    }

    public void StartUIEditing()
    {

    }

    public void StopUIEditing()
    {

    }

    public void OnSwitchRegular()
    {
        SetMode(true);
    }

    public void OnSwitchBackMode()
    {
        SetMode(false);
    }

    public void OnReset()
    {
        customize.Reset();
    }

    protected void PrepareShow(bool show)
    {
        // Each array is sized once, on first use, from the matching customize array.
        if (visibleItemsCommon == null)
            visibleItemsCommon = new bool[customize.moveableItemsCommon.Length];
        if (visibleItemsRegular == null)
            visibleItemsRegular = new bool[customize.moveableItemsRegular.Length];
        if (visibleItemsBackMode == null)
            visibleItemsBackMode = new bool[customize.moveableItemsBackMode.Length];
        
        for( int i = 0; i < customize.moveableItemsCommon.Length; i++ )
        {
            if (customize.moveableItemsCommon[i] != null )
            {
                // A show call records current states; a hide call writes them back.
                if (show)
                    visibleItemsCommon[i] = customize.moveableItemsCommon[i].activeSelf;
                else
                    customize.moveableItemsCommon[i].SetActive(visibleItemsCommon[i]);
            }
        }
        for( int i = 0; i < customize.moveableItemsRegular.Length; i++ )
        {
            if (show)
                visibleItemsRegular[i] = customize.moveableItemsRegular[i].activeSelf;
            else
                customize.moveableItemsRegular[i].SetActive(visibleItemsRegular[i]);
        }
        for( int i = 0; i < customize.moveableItemsBackMode.Length; i++ )
        {
            if (show)
                visibleItemsBackMode[i] = customize.moveableItemsBackMode[i].activeSelf;
            else
                customize.moveableItemsBackMode[i].SetActive(visibleItemsBackMode[i]);
        }
    }

    protected void SetMode( bool _regular, bool fromShow = false)
    {
        // The undo has to run while regular still holds the old mode, so the group that was
        // prepared gets its layer back.
        if (!fromShow)
            PrepareItems(false);
        regular = _regular;
        checkboxRegular.isChecked = regular;
        checkboxBackMode.isChecked = !regular;
        PrepareItems(true);
    }

    protected List<GameObject> setActiveObjects = new List<GameObject>();
    protected List<GameObject> resetActiveObjects = new List<GameObject>();
    protected void PrepareItems( bool prepare )
    {
        // Reverses the last prepare: objects switched on for editing go off again, and children
        // hidden for editing come back on.
        if (!prepare)
        {
            // undo setactive from last time
            for( int i = 0; i < setActiveObjects.Count; i++ )
            {
                setActiveObjects[i].SetActive(false);
            }
            setActiveObjects.Clear();
            for( int i = 0; i < resetActiveObjects.Count; i++)
            {
                resetActiveObjects[i].SetActive(true);
            }
            resetActiveObjects.Clear();
        }

        // set layer for all items, enable/disable items and their childs; but don't make child items visible if the parent is not
        // important, since showing/hiding is saved/loaded and needs to be the same between regular and backmode
        // also prepare childs of any moveableitem, since parts of the items and hidden in special modes
        if (prepare)
            MUI_Input.GetCamera().cullingMask |= layerMaskUIEditor;
        else
            MUI_Input.GetCamera().cullingMask &= ~layerMaskUIEditor;

        for ( int i = 0; i < customize.moveableItemsCommon.Length; i++ )
        {
            if( customize.moveableItemsCommon[i] != null )
                PrepareItem(customize.moveableItemsCommon[i], prepare);
        }
        // Only the current mode's group is prepared; when preparing, the other group is switched
        // off and is not recorded for undo.
        if( regular )
        {
            for (int i = 0; i < customize.moveableItemsRegular.Length; i++)
            {
                PrepareItem(customize.moveableItemsRegular[i], prepare);
            }
            if (prepare)
            {
                for (int i = 0; i < customize.moveableItemsBackMode.Length; i++)
                {
                    customize.moveableItemsBackMode[i].SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < customize.moveableItemsBackMode.Length; i++)
            {
                PrepareItem(customize.moveableItemsBackMode[i], prepare);
            }
            if (prepare)
            {
                for (int i = 0; i < customize.moveableItemsRegular.Length; i++)
                {
                    customize.moveableItemsRegular[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Switches on go and each inactive ancestor, recording each one so undo can switch it off
    /// again.
    /// </summary>
    protected void SetActiveUpHierarchy(GameObject go)
    {
        if(!go.activeSelf)
        {
            go.SetActive(true);
            setActiveObjects.Add( go );
        }

        if (go.transform.parent != null)
        {
            SetActiveUpHierarchy( go.transform.parent.gameObject );
        }
    }

    /// <summary>
    /// Sets the layer down the hierarchy. When a child named "UIEditor" exists, only that child is
    /// prepared and every other active child is hidden while editing. Otherwise children listed in
    /// dontShowItems are hidden and the rest are recursed. Hidden children keep their old layer.
    /// </summary>
    protected void PrepareItem( GameObject go, bool prepare )
    {
        if (go == null)
            return;

        go.layer = prepare ? layerUIEditor : layerMUI;
        if (prepare)
            SetActiveUpHierarchy( go );

        Transform layoutSize = go.transform.Find("UIEditor");
        // Set from the first child that carries a TextMesh, which can be the layout child itself.
        TextMesh origTextMesh = null;
        foreach(Transform child in go.transform)
        {
            if ( layoutSize != null )
            {
                // show size layout, don't show anything else
                if ( layoutSize != null && origTextMesh == null)
                {
                    origTextMesh = child.gameObject.GetComponent<TextMesh>();
                }
                if (child == layoutSize)
                {
                    PrepareItem(child.gameObject, prepare);
                }
                else if (prepare && child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                    resetActiveObjects.Add( child.gameObject );
                }
            }
            else if (customize.dontShowItems != null && Array.IndexOf( customize.dontShowItems, child.gameObject )>=0)
            {
                // this is an item we were told to not show while editing
                if (prepare && child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                    resetActiveObjects.Add(child.gameObject);
                }
            }
            else
            {
                // show child
                PrepareItem(child.gameObject, prepare);
            }
        }

        // Copies that child's text colour onto the layout placeholder so it looks like the item
        // being moved.
        if (layoutSize != null && origTextMesh != null)
        {
            // use the same style as the object that is moved around
            TextMesh tm = layoutSize.GetComponentInChildren<TextMesh>();
            if (tm != null)
            {
                tm.color = origTextMesh.color;
            }
        }
    }

    /// <summary>
    /// A non-null value means a drag is in progress; the start position and world-space dragStart
    /// are captured when it begins.
    /// </summary>
    protected GameObject draggingMoveable = null;
    protected Vector3 draggingMoveableStartPos;
    protected Vector3 dragStart;

    /// <summary>
    /// A single touch that has just begun starts a drag and ends this frame's work; while one touch
    /// stays down the drag follows it. Otherwise the mouse is read: button down starts a drag, held
    /// moves it, and once neither a single touch nor the button is held the drag stops.
    /// </summary>
    protected void StepDrag()
    {
        // see if we're starting to drag something
        if (Input.touchCount == 1)
        {
            // touch
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                OnStartDrag(Input.GetTouch(0).position);
                return;
            }
        }
        if (Input.touchCount == 1)
        {
            if (draggingMoveable != null)
                StepDrag(Input.GetTouch(0).position);
        }
        else
        {
            // check mouse dragging
            if (Input.GetMouseButtonDown(0))
            {
                OnStartDrag(Input.mousePosition);
            }
            else if (Input.GetMouseButton(0))
            {
                if (draggingMoveable != null)
                    StepDrag(Input.mousePosition);
            }
            else
            {
                if (draggingMoveable != null)
                    StopDrag();
            }
        }
    }

    /// <summary>
    /// Returns the first entry that is go itself or any ancestor of it, skipping empty slots.
    /// </summary>
    protected GameObject FindMoveableParent( GameObject go, GameObject[] moveables )
    {
	    for (int i = 0; i < moveables.Length; i++)
	    {
            if (moveables[i] == null)
                continue;
		    if (go == moveables[i] || go.transform.IsChildOf(moveables[i].transform))
		    {
			    return moveables[i];
		    }
	    }
        return null;
    }

    protected bool dragChangedPos;
    protected void OnStartDrag(Vector2 pos)
    {
        if (!MUI_Input.GetCamera())
            return;

        // raycast for start point
        RaycastHit hit;
		// The ray is 100 units long and masked to UIEditor, so only prepared items can be hit.
		if (!Physics.Raycast (MUI_Input.GetCamera().ScreenPointToRay (pos), out hit, 100, layerMaskUIEditor) ||
			hit.collider == null || hit.collider.gameObject == null)
        {
            return;
        }

        // Common items are searched first, then the group for the current mode.
        GameObject olddrag = FindMoveableParent(hit.collider.gameObject, customize.moveableItemsCommon);
        if (olddrag == null)
            olddrag = FindMoveableParent(hit.collider.gameObject, regular ? customize.moveableItemsRegular : customize.moveableItemsBackMode);
	    if (olddrag == null)
        {
            Debug.LogError("Unknown object with MUIEditor layer " + hit.collider.gameObject);
            return;
        }

        // Dragging an item whose name contains "AutoDock" (any case) before that feature is
        // unlocked shows a hint once; the drag still goes ahead.
        if (olddrag.name.IndexOf("AutoDock", StringComparison.OrdinalIgnoreCase)>=0 && !displayedIAPDockingInfo && !Player.HasAutoDockingUnlocked())
        {
            displayedIAPDockingInfo = true;
            Dialogue.Show(Trl.Get("tCustomizedNonPurchasedDocking"));
        }

        draggingMoveable = olddrag;

        dragChangedPos = false;
        draggingMoveableStartPos = draggingMoveable.transform.position;
        // The screen point is converted at the item's own depth, so pointer movement is measured
        // in world units at that depth.
        dragStart = MUI_Input.GetCamera().ScreenToWorldPoint(new Vector3(pos.x, pos.y, draggingMoveable.transform.position.z));
    }
    protected void StepDrag( Vector2 pos )
    {
        if (draggingMoveable == null)
            return;
        if (MUI_Input.GetCamera() == null)
            return;
        Vector3 pos3 = MUI_Input.GetCamera().ScreenToWorldPoint(new Vector3(pos.x, pos.y, draggingMoveable.transform.position.z));
        // Moves by the pointer's world delta: an item starting at (1,0) with the pointer going
        // from (0,0) to (0.5,0.2) ends at (1.5,0.2).
        Vector3 endpos = draggingMoveableStartPos + (pos3 - dragStart);
        if( endpos != draggingMoveable.transform.position )
        {
            customize.SetPosition(draggingMoveable, endpos);
            dragChangedPos = true;
        }
    }
    protected void StopDrag()
    {
        if (draggingMoveable == null)
            return;

        // Snapping runs only after an actual move, so a plain tap leaves items where they are.
        if( dragChangedPos )
            customize.StopDrag( draggingMoveable ); // try matching with other items

        draggingMoveable = null;
    }

    /// <summary>
    /// Held per component, so the AutoDock hint appears again only with a new editor instance.
    /// </summary>
    protected bool displayedIAPDockingInfo = false;
}
