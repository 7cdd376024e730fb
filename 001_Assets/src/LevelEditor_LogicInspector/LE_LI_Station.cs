/*
 * Edits a LogicStation in the logic inspector: its name, location, fleet state, nation, style and
 * ordered list of segment parts. It also renders a rotatable 3D preview into a 1024x1024 render
 * texture that a material displays. Show copies the station into the UI. The action methods change
 * the station in place, refresh the affected text or part list and mark the inspector dirty. A
 * segment change destroys the preview builder and instantiates each segment prefab; Update then
 * counts down a few frames, finds the StationBuilder in the scene and centres it and the camera
 * pivot. Picker actions hide this inspector and reopen it through the picker's close or select
 * callbacks.
 */
using UnityEngine;
using UI;

namespace LevelEditor
{
    internal class LE_LI_Station : LogicEditorInspector
    {
        [SerializeField] Camera cam;
        [SerializeField] Material mat;
        [SerializeField] GameObject mainWindow;
        [SerializeField] GameObject previewWindow;
        [SerializeField] MUI_InputText nameInput;
        [SerializeField] TextMesh nameTm;
        [SerializeField] TextMesh locationTm;
        [SerializeField] TextMesh stateTm;
        [SerializeField] TextMesh nationTm;
        [SerializeField] TextMesh styleTm;
        [SerializeField] Button btnLocation;
        [SerializeField] Button btnPreview;
        [SerializeField] WindowItem itemPrefab;
        [SerializeField] MUI_ClippedScroll partScroll;
        [SerializeField] GameObject nameValidation;

        EditorCameraRotator cameraRotator;
        /// <summary>
        /// Index of the style the segments currently belong to. It stays -1 until Show reads it
        /// from the station, and the letter in styleTm is derived from it.
        /// </summary>
        int currentStyle = -1;
        LogicStation station;
        RenderTexture rt;

        GameObject stationBuilder;
        Transform viewPivot;
        /// <summary>
        /// Frame countdown set to 3 after the segment prefabs are instantiated. Update lowers it
        /// and runs the StationBuilder lookup once it reaches 1; 0 means no lookup is pending.
        /// </summary>
        int findStationBuilder;
        /// <summary>
        /// Set when a builder has been found, so the next Update recentres the builder and the
        /// camera pivot.
        /// </summary>
        bool updateStationPos;
        /// <summary>
        /// True when Show received a different station than the previous one, so the next preview
        /// rebuilds the segments instead of reusing the hidden builder.
        /// </summary>
        bool stationChanged;

        protected override System.Type InspectingType
        {
            get { return typeof(LogicStation); }
        }

        protected override void Awake()
        {
            base.Awake();

            cameraRotator = cam.GetComponent<EditorCameraRotator>();
            CreateTexture();

            // Empty object that the camera rotator orbits; CenterStation moves it and OnDestroy
            // destroys it.
            viewPivot = new GameObject("Station view pivot").transform;

            // Empty text and a name equal to the current one are ignored. An invalid name only
            // shows the validation marker and leaves fleetName unchanged, while a valid one is
            // stored and raises the Name flag.
            nameInput.OnTextChanged = (txt) =>
            {
                if (station != null && !string.IsNullOrEmpty(txt))
                {
                    if (station.fleetName == txt)
                        return;

                    var valid = LogicHelper.IsValidName(txt);

                    nameValidation.SetActive(!valid);

                    if (!valid)
                        return;

                    station.fleetName = txt;
                    SetDirty(NodeDirtyFlags.Name);
                }
            };
        }

        private void Start()
        {
            // Depends on Awake having created rt; Unity runs Awake before Start.
            mat.SetTexture("_MainTex", rt);
        }

        private void OnDestroy()
        {
            if (viewPivot != null)
                Destroy(viewPivot.gameObject);

            // The camera is detached from the texture before the texture is released and
            // destroyed.
            if (cam != null)
                cam.targetTexture = null;

            if (rt != null && rt.IsCreated())
            {
                rt.Release();
                DestroyImmediate(rt);
            }
        }

        private void Update()
        {
            if (updateStationPos)
            {
                CenterStation();
                updateStationPos = false;
            }

            // Trace: after UpdateStationBuilder sets 3, the first two Updates lower it to 2 and
            // then 1, and the third looks up the builder and resets the counter to 0. If a builder
            // already exists, the counter stays at 1 and no lookup runs.
            if (findStationBuilder == 0)
                return;

            if (findStationBuilder > 1)
                findStationBuilder -= 1;
            else
            {
                if (stationBuilder != null)
                    return;
                findStationBuilder = 0;
                FindStationBuilder();
            }
        }

        public override void Hide()
        {
            // Closing the preview first disables the camera and rotator and deactivates the
            // builder, so nothing keeps rendering while the inspector is hidden.
            ClosePreview();
            base.Hide();
        }

        public override void Show(object _entity)
        {
            base.Show(_entity);
            mainWindow.SetActive(true);
            previewWindow.SetActive(false);

            var station = (LogicStation)_entity;
            // Compared by reference before the field is overwritten, so reopening the same station
            // keeps the existing preview builder.
            stationChanged = (this.station != station);
            this.station = station;

            nameValidation.SetActive(false);

            nameTm.text = nameInput.text = station.fleetName;

            UpdateLocationText();
            UpdateStateText();
            UpdateNationText();

            SetCurrentStyleToStation();

            BuildCurrentPartList();
        }

        void UpdateRenderTexture()
        {
            cam.targetTexture = rt;
            cam.enabled = true;

            cameraRotator.pivot = viewPivot;
            cameraRotator.enabled = true;

            // Ground stations get a vertical angle range starting at 0 and a shorter camera
            // distance than other station types.
            if (station.StationType == LogicStation.Type.Ground)
            {

                cameraRotator.cameraAngleLimit = new Vector2(0.0f, 30.0f);
                cameraRotator.cameraDistance = 0.9f;
            }
            else
            {
                cameraRotator.cameraAngleLimit = new Vector2(-30.0f, 30.0f);
                cameraRotator.cameraDistance = 1.2f;
            }
        }

        void UpdateLocationText()
        {
            // With no location, the label is blank and the button shows a plus icon. Otherwise the
            // label holds the full location name, looked up with the system id prefixed by "S",
            // and the button shows a find icon.
            if (string.IsNullOrEmpty(station.createAtLocation))
            {
                locationTm.text = string.Empty;
                btnLocation.SetIcon(LogicIcons.EditorMain.Plus);
            }
            else
            {
                locationTm.text = SpaceLocationUtility.GetFullName("S" + ((ILogicLocalizable)station).SystemID, station.createAtLocation);
                locationTm.gameObject.GetComponent<MUI_setup_TextArea>().Calculate();
                btnLocation.SetIcon(LogicIcons.EditorMain.Find);
            }
        }

        void UpdateStateText()
        {
            // The translation key joins "tFleetState" with the state's ToStringFast text after
            // UppercaseFirst.
            stateTm.text = Trl.Get("tFleetState" + station.state.ToStringFast().UppercaseFirst());
        }

        void UpdateNationText()
        {
            nationTm.text = Nations.GetName(station.nation);
        }

        void UpdateStyleText()
        {
            // The style index becomes a letter by offset from 'A': 0 gives "A", 2 gives "C".
            styleTm.text = ((char)('A' + currentStyle)).ToString();
        }

        void CreateTexture()
        {
            rt = new RenderTexture(1024, 1024, 16);
            rt.Create();
        }

        void SetCurrentStyleToStation()
        {
            // A station with no segments has no style to read, so it starts at style 0.
            var style = station.Segments.Length == 0 ? 0 : LogicStation.GetStationStyle(station);
            currentStyle = style;

            UpdateStyleText();
        }

        int GetTotalStyles()
        {
            return LogicStation.GetStationStyleCount(station.StationType);
        }

        /// <summary>
        /// Rebuilds the part list from scratch with one grid row per segment, labelled with the
        /// part name. Each row's click component carries the segment index as its parameter.
        /// </summary>
        void BuildCurrentPartList()
        {
            Window.EmptyHolder(partScroll);

            Window.BuildListGrid(station.Segments.Length, 1, 0f, 1.25f, Window.GridAlignment.Side, partScroll, itemPrefab.transform, itemPrefab, null, (idx, comp) =>
             {
                 var wi = (WindowItem)comp;

                 var tm = wi.textMeshes[0];
                 tm.text = LogicStation.GetStationPartName(station.Segments[idx]);
                 tm.GetComponent<MUI_setup_TextArea>().Calculate();

                 wi.objects[0].GetComponent<MUI_click_CallFunction_Int>().param = idx;
             });
        }

        /// <summary>
        /// Moves every segment to the same offset within the new style's part range, then trims the
        /// list to the new style's module limit. Example: if the current range starts at 40 and the
        /// new one at 60, segment 43 has offset 3 and becomes 63. It returns early when the style
        /// is unchanged, so offsets are never applied twice.
        /// </summary>
        void ChangeStationStyle(int style)
        {
            if (currentStyle == style)
                return;

            var curGroup = LogicStation.GetStationParts(station.StationType, currentStyle);
            var newGroup = LogicStation.GetStationParts(station.StationType, style);

            for (int i = 0; i < station.Segments.Length; i += 1)
            {
                var val = (int)station.Segments[i] - (int)curGroup.start;
                var newVal = (int)newGroup.start + val;
                station.Segments[i] = (eShip)newVal;
            }

            currentStyle = style;

            BuildCurrentPartList();
            UpdateStationBuilder();
            UpdateStyleText();
            SetDirty();

            // The limit depends on currentStyle, so it is read only after the switch. Trimming
            // removes the last segment repeatedly, and each RemoveModule call rebuilds the list
            // and the preview.
            var max = GetMaxModules();

            while (station.Segments.Length > max)
                RemoveModule(station.Segments.Length - 1);
        }

        void FindStationBuilder()
        {
            // Takes the first StationBuilder found in the scene and prepares it for the render
            // view. Centring is deferred to the next Update through updateStationPos.
            stationBuilder = FindObjectOfType<StationBuilder>().gameObject;
            stationBuilder.SetupObjectToRenderView();

            updateStationPos = true;
        }

        void CenterStation()
        {
            // Bounds are measured before a ground station's asteroid is attached under the builder
            // with unit scale at its origin.
            var bounds = stationBuilder.CalculateObjectBounds();

            if (station.StationType == LogicStation.Type.Ground)
            {
                if (StationBuilder_G.asteroid != null)
                {
                    StationBuilder_G.asteroid.transform.parent = stationBuilder.transform;
                    StationBuilder_G.asteroid.transform.localScale = Vector3.one;
                    StationBuilder_G.asteroid.transform.localPosition = Vector3.zero;
                }
            }

            stationBuilder.transform.position = bounds.center;
            // The builder moves to the bounds centre, while the pivot gets that centre with its
            // height halved: a centre at y 2 puts the pivot at y 1.
            var boundsCenter = bounds.center;
            boundsCenter.y *= 0.5f;
            bounds.center = boundsCenter;

            viewPivot.transform.position = bounds.center;
        }

        void UpdateStationBuilder()
        {
            if (stationBuilder != null)
            {
                // The builder is destroyed at once rather than at frame end. Clearing the
                // reference makes Update's lookup treat the builder as missing.
                DestroyImmediate(stationBuilder);
                stationBuilder = null;
            }

            if (station.Segments.Length == 0)
                return;

            // Each segment prefab becomes a new scene object; the builder reference is filled in
            // later by the delayed lookup.
            for (int i = 0; i < station.Segments.Length; i += 1)
                Instantiate(ShipsManager.GetPrefab(station.Segments[i]));

            if (stationBuilder == null)
                findStationBuilder = 3;
        }

        int GetMaxModules()
        {
            // Ground stations in style 0 allow 16 modules; every other combination allows 14.
            return station.StationType == LogicStation.Type.Ground && currentStyle == 0 ? 16 : 14;
        }

        #region Actions

        public LE_LI_CustomList NewPart()
        {
            var list = LevelEditorInspector.Find<LE_LI_CustomList>();
            var max = GetMaxModules();
            // At the limit, the dialog reports the maximum and the list is returned without being
            // shown.
            if (station.Segments.Length >= max)
            {
                Dialogue.Show(Trl.GetFormat("tEitorMaxSegmentsInStationInfoFormat", max.ToString()));
                return list;
            }

            Hide();

            var currentStyleData = LogicStation.GetStationParts(station.StationType, currentStyle);
            var hasHangar = station.IsDockable;

            // The list shows the part names of the station's style and maps each index to a part
            // id from the style's start. The predicate returns false for parts with a hangar when
            // the station is already dockable, and true otherwise.
            list.Show(LogicStation.GetStationStylePartNames(station), "tChooseStationPart", (idx) =>
            {
                var ls = (eShip)((int)currentStyleData.start + idx);
                if (hasHangar && ShipsManager.HasHangar(ls))
                    return false;

                return true;
            });

            // Both callbacks reopen this inspector: closing calls Show, and selecting calls
            // AddPart, which also calls Show.
            list.onClose = Show;
            list.onSelect = AddPart;
            return list;
        }

        void AddPart(int idx)
        {
            Show();

            mainWindow.SetActive(true);

            var currentStyleData = LogicStation.GetStationParts(station.StationType, currentStyle);

            var args = station.Segments;
            // Appends the chosen part at the end, as the style's start plus idx: start 60 and idx
            // 2 give part 62. Array.Resize allocates a new array, so the station sees the change
            // only once Segments is reassigned.
            System.Array.Resize(ref args, station.Segments.Length + 1);
            args[args.Length - 1] = (eShip)((int)currentStyleData.start + idx);
            station.Segments = args;

            UpdateStationSegments();
            SetDirty();
        }

        void UpdateStationSegments()
        {
            BuildCurrentPartList();
            UpdateStationBuilder();
            SetDirty();
        }

        internal void NextState()
        {
            // Cycles forward through the numeric state values: at 2 or above it wraps to hidden,
            // otherwise it steps up by one. PrevState mirrors this and wraps from 0 or below to
            // known.
            if ((int)station.state >= 2)
                station.state = eFleetState.hidden;
            else
                station.state++;

            UpdateStateText();
            SetDirty();
        }

        internal void PrevState()
        {
            if ((int)station.state <= 0)
                station.state = eFleetState.known;
            else
                station.state--;

            UpdateStateText();
            SetDirty();
        }

        internal void PreviewStation()
        {
            // Enables the camera and rotator first. The builder is rebuilt when the station
            // changed or when no builder exists; otherwise the hidden builder is shown again.
            UpdateRenderTexture();

            if (stationChanged)
                UpdateStationBuilder();
            else
            {
                if (stationBuilder != null)
                    stationBuilder.SetActive(true);
                else
                    UpdateStationBuilder();
            }

            stationChanged = false;
            mainWindow.SetActive(false);
            previewWindow.SetActive(true);
        }

        internal void ClosePreview()
        {
            // The builder is only deactivated, so reopening the preview for the same station
            // reuses it.
            previewWindow.SetActive(false);
            mainWindow.SetActive(true);
            cam.enabled = false;
            cameraRotator.enabled = false;

            if (stationBuilder != null)
                stationBuilder.SetActive(false);
        }

        internal void NextStyle()
        {
            // Starts from the style computed from the segments, not from currentStyle, and wraps
            // at the ends: with three styles, NextStyle turns 2 into 0 and PrevStyle turns 0 into
            // 2.
            var val = LogicStation.GetStationStyle(station);

            if (val >= GetTotalStyles() - 1)
                val = 0;
            else
                val += 1;

            ChangeStationStyle(val);
            SetDirty();
        }

        internal void PrevStyle()
        {
            var val = LogicStation.GetStationStyle(station);

            if (val <= 0)
                val = GetTotalStyles() - 1;
            else
                val -= 1;

            ChangeStationStyle(val);
            SetDirty();
        }

        internal void SelectNation()
        {
            Hide();

            var ll = LevelEditorInspector.Find<LE_LI_LogicList>();
            ll.Show(typeof(LogicNationName), "tChooseNation");
            ll.onClose = Show;
            ll.onSelect = (id) =>
            {
                // The selected id resolves to a LogicNationName entry, whose nation value is
                // copied onto the station.
                var nt = LogicEditorManager.GetItem<LogicNationName>(id);

                station.nation = nt.nation;
                UpdateNationText();

                Show();
                SetDirty();
            };
        }

        /// <summary>
        /// Builds a copy one element shorter that skips idx, so removing index 1 from [a, b, c]
        /// gives [a, c]. idx must be a valid index into the current segments.
        /// </summary>
        internal void RemoveModule(int idx)
        {
            var args = station.Segments;
            var newSegments = new eShip[args.Length - 1];

            for (int i = 0; i < idx; i += 1)
                newSegments[i] = args[i];

            for (int i = idx + 1; i < args.Length; i += 1)
                newSegments[i - 1] = args[i];

            station.Segments = newSegments;

            BuildCurrentPartList();
            UpdateStationBuilder();

            SetDirty();
        }

        internal void ChangeLocation()
        {
            Hide();

            // The editor stays in the level UI while the chooser is open. The callback stores the
            // current star system and the chosen location, then switches back to the logic UI.
            LevelEditorManager.SwitchUI(LevelEditorManager.UI.Level);
            var lc = LevelEditorInspector.Find<LevelEditorLocationChooser>();
            lc.Show(station, FilterLocationList, LevelEditorLocationChooser.FilterSingleSpaceItem, Trl.Get("tPickErrStationLocType"), Trl.Get("tPickErrStationOnlyOne"));
            // The system id comes from Player.currentStarSystemID with its first character
            // dropped, the reverse of the "S" prefix added in UpdateLocationText, so "S12" gives
            // 12.
            lc.onLocationChoosen = (id) =>
            {
                ((ILogicLocalizable)station).SystemID = int.Parse(Player.currentStarSystemID.Substring(1));
                station.createAtLocation = id;
                LevelEditorManager.SwitchUI(LevelEditorManager.UI.Logic);
                UpdateLocationText();
                Show();
            };
        }

        bool FilterLocationList(SpaceLocation loc)
        {
            // Wormholes are always rejected. Ground stations accept any other location; other
            // station types accept only locations without a surface, or clouds.
            if (loc.IsWormhole)
                return false;

            if (station.StationType == LogicStation.Type.Ground)
                return true;

            return !loc.HasSurface() || loc.IsCloud();
        }

        #endregion
    }
}
