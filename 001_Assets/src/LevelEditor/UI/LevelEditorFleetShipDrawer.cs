/*
 * Previews and picks ships for a fleet in the level editor. On Awake it instantiates a
 * stripped-down, slowly rotating model of each ship prefab under modelHolder and renders the
 * previews through cam into a texture. It sorts the models either into fleet groups or, in
 * player-only mode, into ship-type categories, and ChangeGroup moves between categories by
 * relative offset while rebuilding the scrolling item list. Callers set the callbacks and optional
 * filter and then call Show. Select or RemoveCurrent hides the drawer first and then reports the
 * ship, preset id and count through the callbacks. Big-ship models are rebuilt whenever the fleet
 * in fleetWindow changes, and the preset buttons rebuild the current model with a new preset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;
using Unity.Mathematics;

namespace LevelEditor
{
  class LevelEditorFleetShipDrawer : LevelEditorInspector
  {
    /// <summary>
    /// Lets the caller veto a selection, given the ship and the chosen count.
    /// </summary>
    public delegate bool CanSelectItem(eShip shipId, int cnt);
    public delegate bool FilterShip(eShip shipId);
    public delegate void SelectItem(eShip shipId);
    public delegate void SelectPreset(int presetId);
    /// <summary>
    /// Group.All is the key of the all-ships category, which sits first in _playerGroups.
    /// </summary>
    private enum Group
    {
      All = 0xFFFFFF
    }

    [SerializeField]
    private Transform modelHolder;
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private Material mat;
    [SerializeField]
    private TextMesh categoryTm;
    [SerializeField]
    private TextMesh shipNameTm;
    [SerializeField]
    private TextMesh shipTypeTm;
    [SerializeField]
    private TextMesh bigShipPresetTm;
    [SerializeField]
    private TextMesh countTm;
    [SerializeField]
    private WindowItem itemPrefab;
    [SerializeField]
    private RadioGroup listGroup;
    [SerializeField]
    private Button prevBtn;
    [SerializeField]
    private Button nextBtn;
    [SerializeField]
    private Button btnPresetPrev;
    [SerializeField]
    private Button btnPresetMorePrev;
    [SerializeField]
    private Button btnPresetNext;
    [SerializeField]
    private Button btnAddCount;
    [SerializeField]
    private Button btnSubCount;
    [SerializeField]
    private Button btnSelect;
    [SerializeField]
    private Button btnRemove;
    [SerializeField]
    private MUI_ClippedScroll scroll;
    [SerializeField]
    private GameObject bigShipPresets;
    [SerializeField]
    private GameObject minorCountPanel;

    [SerializeField]
    private Color colorPremium;

    public LE_LI_Fleet fleetWindow;
    
    [Header ("Progressbar")]
    public Progressbar pbHP;
    public Progressbar pbShield;
    public Progressbar pbDPS;
    public TextMesh tmHP;
    public TextMesh tmShield;
    public TextMesh tmDPS;
    public Color clrHP;
    public Color clrShield;
    public Color clrDPS;
    public Color clrBkg;

    public CanSelectItem canSelect;
    public SelectItem onSelect;
    public SelectItem onDelete;
    public SelectPreset onPresetChanged;
    public SelectPreset onCountChanged;

    /// <summary>
    /// Each preview model is built once per ship id. Entries are replaced only when a model is
    /// rebuilt.
    /// </summary>
    private readonly Dictionary<eShip, ShipInfo> createdShips = new Dictionary<eShip, ShipInfo>();
    /// <summary>
    /// Maps each category in groups to its ship ids. Rebuilt by GroupModels whenever the mode
    /// changes.
    /// </summary>
    private readonly Dictionary<Enum, List<eShip>> groupedShips = new Dictionary<Enum, List<eShip>>();
    private FilterShip filter;
    private bool onlyPlayer = false;
    private bool hidePremiumShips = false;
    private bool showCountPanel = false;
    /// <summary>
    /// Categories used in fleet mode. A prefab is only built in Awake when its group is one of
    /// these.
    /// </summary>
    private readonly Enum[] _fleetGroups =
    {
      ShipsManager.Group.Minor,
      ShipsManager.Group.Capital,
      ShipsManager.Group.Carrier,
      ShipsManager.Group.Static
    };

    /// <summary>
    /// Categories used in player-only mode: all ships first, then one category for each ship type.
    /// </summary>
    private readonly Enum[] _playerGroups =
    {
      Group.All,
      eShipType.interceptor,
      eShipType.fighter,
      eShipType.spaceFighter,
      eShipType.bomber,
      eShipType.gunboat,
      eShipType.transporter,
      eShipType.spaceTransporter
    };

    private Enum[] groups;
    private int currentGroupId = 0;
    private int currentShipIdx = 0;
    /// <summary>
    /// Set only by SetCurrentShip. It decides whether the remove button shows and whether the
    /// select button reads Apply.
    /// </summary>
    private eShip playerSelectedShip = eShip.none;
    private int presetId = 1;
    private int shipCount = 1;

    /// <summary>
    /// Fleet id the big-ship models were last built for. Compared in RebuildBigShips to skip
    /// needless rebuilds.
    /// </summary>
    private string lastFleetID;
    
    private struct ShipInfo
    {
      public float hp, shield, dps;
      public eShip id;
      public PremiumShip premium;
      public GameObject gameObject;
      public PlaneBody planeBody;
    }
    private RenderTexture rt;

    /// <summary>
    /// When a ship id appears on more than one prefab, both are logged and the first model built is
    /// kept. Grouping and selecting group 0 come last because they need the models and the progress
    /// bars.
    /// </summary>
    protected override void Awake ()
    {
      base.Awake ();

      Fleet.currentShipModel = presetId;
      var prefabList = ShipsManager.GetPrefabList();
      foreach (var pair in prefabList)
      {
        if (IsValidPlaneType(ShipsManager.GetGroup(pair.shipID)))
        {
          ShipInfo shipInfo;
          BuildShipModel(pair.prefab, pair.shipID, out shipInfo);
          if (createdShips.ContainsKey(pair.shipID))
          {
            Debug.LogError ("Duplicated ShipID on " + pair.prefab, pair.prefab);
            Debug.LogWarning ("  already defined on " + createdShips [pair.shipID].planeBody, createdShips [pair.shipID].planeBody);
          } else
          {
            createdShips.Add(pair.shipID, shipInfo);
          }
        }
      }

      rt = new RenderTexture(512, 512, 16, RenderTextureFormat.ARGB32);
      rt.Create();
      
      pbHP.Init();
      pbShield.Init();
      pbDPS.Init();
      
      pbHP.SetPrimaryColor(clrHP);
      pbShield.SetPrimaryColor(clrShield);
      pbDPS.SetPrimaryColor(clrDPS);
      
      pbHP.SetSecondaryColor(clrBkg);
      pbShield.SetSecondaryColor(clrBkg);
      pbDPS.SetSecondaryColor(clrBkg);
      
      itemPrefab.gameObject.SetActive(false);
      GroupModels();
      ChangeGroup(0);
    }

    /// <summary>
    /// A ship whose category is not a key of groupedShips is logged and left out of every list.
    /// </summary>
    private void AddGroupModel(Enum group, eShip id)
    {
      if (!groupedShips.ContainsKey(group))
      {
        Debug.LogError ("Ship group not found in filters, group: " + group + " of ship " + id);
        Debug.Log ("  Filters are declared in _fleetGroups or _playerGroups");
        return;
      }
      groupedShips [group].Add (id);
    }

    /// <summary>
    /// Resets to the first category. In player mode a ship is skipped when it is not a player ship,
    /// or when premium ships are hidden and its SKU has not been purchased. A kept player ship goes
    /// into both All and its ship-type list. Skipped ships continue before the SetActive(false)
    /// call, so only grouped models are hidden here.
    /// </summary>
    private void GroupModels()
    {
      groups = onlyPlayer ? _playerGroups : _fleetGroups;
      currentGroupId = 0;
      groupedShips.Clear ();
      var cnt = groups.Length;
      for (int i = 0; i < cnt; i++)
      {
        groupedShips.Add (groups[i], new List<eShip>());
      }

      foreach (var model in createdShips.Values)
      {
        if (onlyPlayer)
        {
          if (!ShipsManager.IsPlayerShip (model.id) || (hidePremiumShips && model.premium != null &&
            !IAPSku.IsNonConsumablePurchased (model.premium.GetSKU ())))
          {
            continue;
          }

          AddGroupModel(Group.All, model.id);
          AddGroupModel(model.planeBody.shipType, model.id);
        }
        else
        {
          if (ShipsManager.IsPlayerShip (model.id))
            continue;
          
          var group = ShipsManager.GetGroup (model.id);
          AddGroupModel(group, model.id);
        }
        
        model.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Wraps the instance in an empty parent so the parent can be toggled and renamed while the
    /// child rotates. The stats come from the full prefab before stripping. HP and shield are the
    /// hull's maxHP and armor, and DPS sums damage divided by shoot delay over every cannon: two
    /// cannons of 10 damage each with a 0.5 delay give 40.
    /// </summary>
    private void BuildShipModel(GameObject prefab, eShip shipID, out ShipInfo shipInfo)
    {
      var parent = new GameObject ( prefab.name );
      parent.transform.parent = modelHolder;  

      shipInfo.gameObject = parent;
      shipInfo.id = shipID;

      var go = Instantiate (prefab, parent.transform);
      go.SetActive (true);
      var planeBody = go.GetComponent<PlaneBody>();
      if (planeBody != null)
      {
        shipInfo.gameObject.name = planeBody.GetPlaneName ();
      }
      shipInfo.planeBody = planeBody;
      shipInfo.premium = prefab.GetComponent<PremiumShip>();
      var hull = go.GetComponent <Hull>();
      if (hull != null)
      {
        shipInfo.hp = hull.maxHP;
        shipInfo.shield = hull.armor;
        shipInfo.dps = 0;
      }
      else
      {
        shipInfo.hp = shipInfo.shield = shipInfo.dps = 0;
      }

      Component[] components = go.GetComponentsInChildren<Component> ();
      foreach (Component component in components)
      {
        if (component is Cannon)
        {
          Cannon cannon = component as Cannon;
          shipInfo.dps += Missile.GetDamage (cannon.missileType) / cannon.GetShootDelay ();
        }

        // A renderer goes only when both its object name and its material name contain "engine",
        // ignoring case. Every other component besides transforms, mesh filters and the colour
        // appliers is destroyed, leaving a plain visual model. Unity's Destroy is deferred, so the
        // cannon values read earlier in the loop are still valid.
        if (component is Renderer)
        {
          if (component.name.IndexOf ("engine", System.StringComparison.OrdinalIgnoreCase) != -1 && ((Renderer)component).sharedMaterial != null && (((Renderer)component).sharedMaterial != null && ((Renderer)component).sharedMaterial.name.IndexOf ("engine", System.StringComparison.OrdinalIgnoreCase) != -1))
          {
            component.hideFlags = HideFlags.NotEditable;
            component.gameObject.SetActive (false);
            Destroy (component.gameObject);
          }
        } else if (!(component is Transform) && !(component is MeshFilter) && !(component is ApplyColors) && !(component is ApplyNationColors))
        {
          component.hideFlags = HideFlags.NotEditable;
          Destroy (component);
        }
      }

      var rotObj = go.AddComponent<RotateObject> ();
      rotObj.rotateAxis = new Vector3 (0, 1, 0);
      rotObj.rotateSpeed = 20;

      parent.SetActive(false);

      go.SetupObjectToRenderView();
    }

    /// <summary>
    /// The group must be a key of groupedShips, which only holds fleet categories when onlyPlayer
    /// is false.
    /// </summary>
    private void RebuildGroup(ShipsManager.Group modalGroup)
    {
      var list = groupedShips[modalGroup];
      foreach (var id in list)
      {
        RebuildShip (id);
      }
    }

    /// <summary>
    /// The old model is destroyed immediately so that its replacement does not coexist with it.
    /// Fleet.currentShipModel is set to presetId before the prefab is fetched and built.
    /// </summary>
    private void RebuildShip(eShip model)
    {
      DestroyImmediate (createdShips [model].gameObject);
      ShipInfo shipInfo;
      Fleet.currentShipModel = presetId;
      BuildShipModel (ShipsManager.GetPrefab (model, true), model, out shipInfo);
      createdShips[model] = shipInfo;
    }

    /// <summary>
    /// The capital and carrier models are rebuilt only when the fleet shown in fleetWindow differs
    /// from the one they were last built for. Afterwards the view goes back to the current
    /// category.
    /// </summary>
    private void RebuildBigShips()
    {
      if (fleetWindow.fleet == null) return;

      var currentFleet = fleetWindow.fleet.fleetID;
      if (lastFleetID == currentFleet)
        return;

      lastFleetID = currentFleet;
      RebuildGroup(ShipsManager.Group.Capital);
      RebuildGroup(ShipsManager.Group.Carrier);
      ChangeGroup(0);
    }

    void Start()
    {
      mat.SetTexture("_MainTex", rt);
    }
    
    void OnDestroy()
    {
      // The camera's target is cleared before the texture is released.
      if (cam != null)
      {
        cam.targetTexture = null;
      }
      
      if (rt != null && rt.IsCreated())
      {
        // Fix GPU Leak on reloading Scene
        rt.Release();
        DestroyImmediate(rt);
      }
    }

    /// <summary>
    /// On the first Show, lastFleetID is seeded from the current fleet, so that fleet does not
    /// cause a rebuild. Player-only mode is switched back to fleet grouping before RebuildBigShips,
    /// whose groupedShips lookups need the fleet categories as keys.
    /// </summary>
    public override void Show ()
    {
      playerSelectedShip = eShip.none;
      if (lastFleetID == null && fleetWindow.fleet != null)
        lastFleetID = fleetWindow.fleet.fleetID;  
      
      base.Show ();
      showCountPanel = false;
      if (onlyPlayer)
      {
        onlyPlayer = false;
        GroupModels();
        ChangeGroup(0);
      }
      cam.targetTexture = rt;
      cam.enabled = true;
      cam.transform.localEulerAngles = new Vector3(5, 0, 0);
      cam.transform.localPosition = new Vector3(0, 0, -0.1f);
      btnSelect.Title = Trl.Get("tAddShip");

      RebuildBigShips();
    }

    /// <summary>
    /// Clears the selection callbacks so a later session does not fire handlers from an earlier
    /// caller. onDelete is cleared in RemoveCurrent instead.
    /// </summary>
    public override void Hide()
    {
      base.Hide();
      cam.enabled = false;
      canSelect = null;
      onSelect = null;
      onPresetChanged = null;
      onCountChanged = null;
    }

    public void ShowCountPanel()
    {
      showCountPanel = true;
      minorCountPanel.SetActive(true);
    }

    /// <summary>
    /// idx indexes the current category's list. Every model is hidden before the chosen one is
    /// shown, so exactly one preview is visible. The ship type name is added only for Minor ships.
    /// </summary>
    private void DrawShipInfo(int idx)
    {
      var list = groupedShips[groups[currentGroupId]];
      var model = createdShips [list[idx]];
      listGroup.SetActiveItem(idx);
      scroll.ContentsChanged();

      shipNameTm.text = model.gameObject.name.Replace('\n', ' ');
      shipTypeTm.text = "";
      if (ShipsManager.GetGroup(list[idx]) == ShipsManager.Group.Minor)
        shipTypeTm.text += model.planeBody.GetShipTypeName();
      
      currentShipIdx = idx;
      
      foreach (var pair in createdShips)
      {
        pair.Value.gameObject.SetActive(false);
      }
      
      model.gameObject.SetActive(true);
      
      UpdatePresetText();
      UpdateCountText();
    }
    
    /// <summary>
    /// The remove button shows only when the displayed ship is the one passed to SetCurrentShip.
    /// </summary>
    private void SelectShip (int idx)
    {
      var list = groupedShips [groups [currentGroupId]];
      var current = list [idx];
      btnRemove.Toggle(current == playerSelectedShip);
      btnSelect.Title = playerSelectedShip != eShip.none ? Trl.Get("tApply") : Trl.Get("tAddShip");
      
      DrawShipInfo(idx);
    }

    private void UpdateNav (int id)
    {
      prevBtn.Toggle(id > 0);
      nextBtn.Toggle(id < GetTotalGroups() - 1);
    }

    /// <summary>
    /// order is an offset from the current category. An out-of-range target returns with nothing
    /// changed, so with currentGroupId 1, order -2 does nothing. order 0 rebuilds the current list,
    /// which SetFilter and GroupModels rely on. The previous category's models are hidden, and each
    /// list item stores its index as the click parameter.
    /// </summary>
    public void ChangeGroup (int order)
    {
      var nextId = 0;
      if ((order < 0) && (currentGroupId + order < 0))
        return;
      
      if ((order > 0) && (currentGroupId + order >= GetTotalGroups()))
        return;
      
      nextId = currentGroupId + order;

      UpdateNav(nextId);
      var group = groupedShips [groups [currentGroupId]];
      foreach (var item in group)
      {
        createdShips [item].gameObject.SetActive (false);
      }

      currentGroupId = nextId;

      group = groupedShips [groups [currentGroupId]];

      Window.EmptyHolder(scroll.container.transform);
      // The lambda reads group after it has been reassigned to the new category, so titles and
      // models match the new list.
      Window.BuildListGrid(group.Count, 1, 0, 1.25f,  Window.GridAlignment.Side, scroll.container.transform, itemPrefab.transform, itemPrefab,
        new Window.WindowFilter(FilterItem),
        delegate(int idx, Component component) {
          var comp = ((WindowItem) component);
          var title = comp.textMeshes[0];
          title.text = createdShips[group[idx]].gameObject.name;
          if (createdShips[group[idx]].premium != null)
          {
            title.color = colorPremium;
          }
          title.GetComponent<MUI_setup_TextArea>().Calculate();
          comp.gameObject.GetComponent<MUI_click_CallFunction_Int>().param = idx;
          createdShips[group[idx]].gameObject.SetActive(false);
        }
      );

      if (onlyPlayer)
      {
        if (currentGroupId == 0)
          categoryTm.text = Trl.Get("tAllCategories");
        else
          categoryTm.text = PlaneBody.GetShipTypeName((eShipType)groups[currentGroupId]);
      }
      else
      {
        categoryTm.text = groups[currentGroupId].ToTrlString ();
      }

      // The preset panel shows only for non-minor categories in fleet mode. The count panel shows
      // for Minor in fleet mode, or whenever ShowCountPanel was called since the last Show.
      var forceMinor = groups[currentGroupId].Equals(ShipsManager.Group.Minor);
      bigShipPresets.SetActive(!forceMinor && !onlyPlayer);
      minorCountPanel.SetActive(showCountPanel || (forceMinor && !onlyPlayer));

      listGroup.Init ();
      scroll.ContentsChanged ();
      scroll.AutoAdjustToContents (true);
      scroll.ResetPosition();
      
      if (group.Count > 0)
        SelectShip(0);
    }

    /// <summary>
    /// idx counts the dictionary entries visited and is used as the category index. A ship found in
    /// no category leaves the view unchanged. The list is searched from the end, and the match
    /// becomes playerSelectedShip before it is selected and scrolled into view.
    /// </summary>
    public void SetCurrentShip(eShip ship)
    {
      // find group
      int groupId = -1;
      int idx = 0;
      foreach (var pair in groupedShips)
      {
        foreach (var id in pair.Value)
        {
          if (id == ship)
          {
            groupId = idx;
            break;
          }
        }

        if (groupId != -1)
          break;

        idx++;
      }

      if (groupId == -1)
      {
        return;
      }

      if (currentGroupId != groupId)
      {
        ChangeGroup(groupId - currentGroupId);
      }

      var list = groupedShips[groups[currentGroupId]];
      for (int i = list.Count - 1; i >= 0; i--)
      {
        if (list[i] == ship)
        {
          playerSelectedShip = ship;
          SelectShip (i);
          scroll.ScrollTo (i);
          break;
        }
      }
    }

    private int GetTotalGroups()
    {
      return groupedShips.Count;
    }

    /// <summary>
    /// Without a filter every item is listed. Otherwise the filter decides by the ship id at that
    /// index.
    /// </summary>
    private bool FilterItem(int idx)
    {
      if (filter == null) return true;
      var list = groupedShips [groups [currentGroupId]];
      return filter(list[idx]);
    }

    /// <summary>
    /// Setting the same delegate again does not rebuild the list.
    /// </summary>
    public void SetFilter(FilterShip filter)
    {
      if (this.filter == filter) return;

      this.filter = filter;
      ChangeGroup(0);
    }

    /// <summary>
    /// Regrouping happens only when the mode or the premium setting changes.
    /// ChangeGroup(-currentGroupId) then moves to category 0.
    /// </summary>
    public void ShowOnlyPlayerShips(bool hidePremium)
    {
      if (!onlyPlayer || hidePremiumShips != hidePremium)
      {
        onlyPlayer = true;
        hidePremiumShips = hidePremium;
        GroupModels();
      }
      ChangeGroup(-currentGroupId);
    }

    /// <summary>
    /// The callbacks are copied to locals because Hide clears the fields. They then fire in order:
    /// ship, preset, count.
    /// </summary>
    public void Select()
    {
      var shipID = groupedShips [groups [currentGroupId]] [currentShipIdx];
      if ((canSelect != null) && !canSelect(shipID, this.shipCount))
        return;
      
      canSelect = null;
      var onSelect = this.onSelect;
      var onPresetChanged = this.onPresetChanged;
      var onCountChanged = this.onCountChanged;
      Hide ();
      onSelect?.Invoke(shipID);
      onPresetChanged?.Invoke(presetId);
      onCountChanged?.Invoke(shipCount);
    }

    private bool IsValidPlaneType (Enum type)
    {
      for (int i = 0; i < _fleetGroups.Length; i++)
      {
        if (Equals(_fleetGroups[i], type))
          return true;
      }

      return false;
    }

    /// <summary>
    /// presetId never goes below 1. Each change rebuilds the shown model.
    /// </summary>
    internal void PrevPreset (int count)
    {
      presetId = math.max(1, presetId - count);
      UpdatePresetShip();
    }

    internal void NextPreset (int count)
    {
      presetId += count; 
      UpdatePresetShip();
    }

    /// <summary>
    /// Stops once the count is above 50, so the count can reach 51 at most. UpdateCountText
    /// disables the add button at that point.
    /// </summary>
    internal void AddCount ()
    {
      if (shipCount > 50) return;
      shipCount++;
      UpdateCountText();
    }

    /// <summary>
    /// Keeps the count at 1 or more.
    /// </summary>
    internal void SubCount ()
    {
      if (shipCount < 2) return;
      shipCount--;
      UpdateCountText();
    }

    /// <summary>
    /// onDelete is taken and cleared before it is invoked, so it fires once.
    /// </summary>
    internal void RemoveCurrent()
    {
      Hide();
      var shipId = groupedShips [groups [currentGroupId]] [currentShipIdx];
      var onDelete = this.onDelete;
      this.onDelete = null;
      onDelete?.Invoke(shipId);
    }

    /// <summary>
    /// The rotation of the spinning child is copied over to the rebuilt model, so the preview keeps
    /// its angle instead of resetting.
    /// </summary>
    private void UpdatePresetShip()
    {
      UpdatePresetText();
      var shipId = groupedShips [groups [currentGroupId]] [currentShipIdx];
      var rot = createdShips[shipId].gameObject.transform.GetChild(0).localEulerAngles;      
      RebuildShip(shipId);
      createdShips[shipId].gameObject.SetActive(true);
      createdShips[shipId].gameObject.transform.GetChild(0).localEulerAngles = rot;
    }

    /// <summary>
    /// Skipped while the preset panel is hidden. The preset shows as M followed by its id, e.g.
    /// "M3".
    /// </summary>
    private void UpdatePresetText()
    {
      if (!bigShipPresets.activeSelf) return;
      
      btnPresetPrev.Toggle(presetId > 1);
      btnPresetMorePrev.Toggle(presetId > 1);
      bigShipPresetTm.text = $"M{presetId}";
    }

    private void UpdateCountText()
    {
      if (!minorCountPanel.activeSelf) return;
      
      btnSubCount.Toggle(shipCount > 1);
      btnAddCount.Toggle(shipCount <= 50);
      countTm.text = shipCount.ToString();
    }

    /// <summary>
    /// Only the preset label is updated here. The model and the preset buttons stay as they are
    /// until the next rebuild or redraw.
    /// </summary>
    public void SetPresetID (int id)
    {
      presetId = id;
      bigShipPresetTm.text = $"M{presetId}";
    }

    /// <summary>
    /// Sets the count without bounds checks or button toggles.
    /// </summary>
    public void SetCount (int count)
    {
      shipCount = count;
      countTm.text = count.ToString();
    }
  }
}
