/*
 * Lets the user pick a location in the current star system from the map. Show(localizable, ...)
 * stores the item and the optional filters and gathers the localizable items, then Show builds one
 * icon per accessible location. Click turns the tap into map coordinates, collects nearby
 * accessible locations and opens a list window naming each one together with the items there.
 * Picking an entry hides the chooser, fires onLocationChoosen and marks the current node changed.
 * LateUpdate keeps the icon holder in step with the scrolled and zoomed map, and a drag makes the
 * next click be ignored.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace LevelEditor
{
    public class LevelEditorLocationChooser : LevelEditorInspector
    {
        [SerializeField] private GameObject iconPrefab;
        [SerializeField] private Transform map;
        [SerializeField] private Transform mapZoom;

        [SerializeField] private LevelEditorFleetOnMap fleetMap;
        
        [Header("Window")]
        [SerializeField] private GameObject locateBtn;
        [SerializeField] private MUI_Scroll mapScroll;
        
        /// <summary>
        /// Set by Show and cleared by LevelEditorManager.SwitchUI; while it is set, closing the
        /// galaxy map reopens this chooser.
        /// </summary>
        public static bool IsActive { get; set; }
        public delegate void LocationChoosen(string id);

        public LocationChoosen onLocationChoosen;

        /// <summary>
        /// Set in LateUpdate whenever a drag is active, so the click that ends a drag is ignored
        /// once.
        /// </summary>
        private bool wasDrag;

        private Transform holder;

        /// <summary>
        /// System the icons were last built for; BuildMapCaps skips rebuilding while it has not
        /// changed.
        /// </summary>
        private StarSystem currentSystem;

        public delegate bool FilterLocation(SpaceLocation loc);
    
        public delegate bool FilterSelectItem(ILogicIdentifiable identifiable);

        private FilterLocation filter;

        private FilterSelectItem filterItem;

        private string msgFilter;
        
        private string msgFilterItem;

        private ILogicLocalizable currentItem;

        /// <summary>
        /// Entries are cast to ILogicLocalizable by BuildSearchWindow and CheckLocation.
        /// </summary>
        private List<ILogicIdentifiable> units;

        private LE_LI_CustomList list;

        protected override void Awake()
        {
            base.Awake();
            
            CreateHolder(ref holder, transform, true);

            // Gives null unless LevelEditorInspector.Init has already filled the inspector list.
            list = Find<LE_LI_CustomList>();
        }

        public override void Hide()
        {
            base.Hide();
            
            MUI_Scroll.Locked = false;
        }

        public override void Show()
        {
            base.Show();

            // The locate button appears only when the item has a location id.
            locateBtn.SetActive(currentItem != null && !string.IsNullOrEmpty(currentItem.LocationID));
            
            BuildMapCaps();

            IsActive = true;
            
            wasDrag = false;

            // Show_Internal locked the scroll; the chooser releases it so the map can be scrolled.
            MUI_Scroll.Locked = false;
        }

        public void Show(ILogicLocalizable localizable, FilterLocation filter = null, FilterSelectItem filterItem = null, string msgFilter = null, string msgFilterItem = null)
        {
            currentItem = localizable;
            this.filter = filter;
            this.filterItem = filterItem;
            this.msgFilter = msgFilter;
            this.msgFilterItem = msgFilterItem;
            
            // The plain Show does not refresh units or the filters, so calling it directly keeps
            // the earlier values.
            units = LogicEditorManager.GetItems(typeof(ILogicLocalizable));
            
            Show();
        }
        
        private void LateUpdate()
        {
            // Copies the map's position (with a fixed depth) and its zoom to the icon holder each
            // frame, so the icons move with the map.
            var pos = map.localPosition;
            pos.z = 10;
            holder.localPosition = pos;
            holder.localScale = mapZoom.localScale;

            if (MUI_Input.drag) wasDrag = true;
        }

        private void BuildMapCaps()
        {
            StarSystem ss = SpaceMap.GetCurrentStarSystem();
            if (currentSystem == ss) return;
            
            currentSystem = ss;
            
            List<SpaceLocation> locs = currentSystem.loc;
            
            EmptyHolder(holder);
            // The template is active only while it is cloned, so the copies come out active and
            // the template stays hidden.
            iconPrefab.SetActive(true);
            
            for (int i = locs.Count - 1; i >= 0; i--)
            {
                if (!locs[i].Accesible()) continue;

                Instantiate(iconPrefab, holder).transform.localPosition = locs[i].GetMapPosition();
            }

            iconPrefab.SetActive(false);
        }

        private void BuildSearchWindow()
        {
            string[] n = new string[nearLocs.Count];
            string[] t = new string[nearLocs.Count];
            
            for (int i = 0; i < nearLocs.Count; i++)
            {
                n[i] = SpaceLocationUtility.GetName(currentSystem.GetLocation(nearLocs[i].id));

                // The first item found at a location supplies its name; a second match replaces it
                // with "+2".
                for (int j = 0; j < units.Count; j++)
                {
                    ILogicLocalizable loc = (ILogicLocalizable) units[j];
                    if (loc.SystemID != SpaceMap.StarIdFromString(currentSystem.id)) continue;
                    if (loc.LocationID != nearLocs[i].id) continue;

                    if (string.IsNullOrEmpty(t[i]))
                    {
                        t[i] = units[j].Name;
                    }
                    else
                    {
                        if (t[i][0] == '+')
                        {
                            t[i] = (int.Parse(t[i].Substring(1)) + 1).ToString();
                        }
                        else
                        {
                            t[i] = "+2";
                        }
                    }
                }
            }

            list.SetSecondText(t);
            
            list.Show(n, "tChooseLocation", FilterHiddenItem, StringComparer.CurrentCultureIgnoreCase, FilterDisabledItem);
            
            // The list index is used directly as an index into nearLocs.
            list.onSelect = (listIdx) =>
            {
                Select(nearLocs[listIdx].id);
            };

            // Closing the list releases the scroll lock.
            list.onClose = () => { MUI_Scroll.Locked = false; };
        }

        private bool FilterHiddenItem(int idx)
        {
            // An entry is hidden only when msgFilter is the empty string and the location filter
            // rejects it; otherwise rejected locations stay listed and FilterDisabledItem handles
            // them.
            return msgFilter == null || msgFilter.Length != 0 || FilterLocationItem(nearLocs[idx]);
        }
        
        /// <summary>
        /// Runs the item check first, then the location check; msg holds the message of the last
        /// check run, and true means both passed.
        /// </summary>
        private bool FilterDisabledItem(int idx, out string msg)
        {
            bool res = true;
            msg = string.Empty;
            
            if (filterItem != null)
            {
                msg = msgFilterItem;
                
                res = CheckLocation(nearLocs[idx]);
            }
            
            if (res)
            {
                msg = msgFilter;
                
                res = FilterLocationItem(nearLocs[idx]);
            }
            
            return res;
        }

        private bool FilterLocationItem(SpaceLocation loc)
        {
            if (filter == null) return true;
            
            return filter(loc);
        }
        
        /// <summary>
        /// Fails when any item at this location in the current system is rejected by filterItem; a
        /// location with no items passes.
        /// </summary>
        private bool CheckLocation(SpaceLocation loc)
        {
            if (filterItem == null) return true;
            
            for (int i = units.Count - 1; i >= 0; i--)
            {
                ILogicLocalizable loc1 = (ILogicLocalizable) units[i];
                if (loc1.SystemID != SpaceMap.StarIdFromString(currentSystem.id)) continue;
                if (loc1.LocationID != loc.id) continue;
                
                if (!filterItem(units[i]))
                {
                    return false;
                }
            }
            
            return true;
        }

        private readonly List<SpaceLocation> nearLocs = new List<SpaceLocation>();

        private void Select(string id)
        {
            // Hides before firing the callback, then marks the current node changed with
            // NodeDirtyFlags.Normal.
            Hide();

            onLocationChoosen?.Invoke(id);
            
            LogicEditorManager.AlterChange(LogicEditorManager.CurrentNode, NodeDirtyFlags.Normal);
        }

        internal void Click()
        {
            if (wasDrag)
            {
                wasDrag = false;
                
                return;
            }
            
            // No new search while the list is already open.
            if (list.IsVisible) return;
            
            nearLocs.Clear();

            float scale = mapZoom.localScale.x;
            
            // Undoes the map offset and zoom: at scale 2, a hit at (100,40) with the map at (20,0)
            // gives (50,20) − (10,0) = (40,20).
            Vector2 mousePos = (Vector2)MUI_Input.hitPointMUI / scale - (Vector2)map.localPosition / scale;
            
            List<SpaceLocation> locs = currentSystem.loc;
            for (int i = locs.Count - 1; i >= 0; i--)
            {
                if (!locs[i].Accesible()) continue;

                // TEXT_PADDING is compared with a squared distance.
                if (math.distancesq((Vector2)locs[i].GetMapPosition(), mousePos) < TEXT_PADDING) nearLocs.Add(locs[i]);
            }

            if (nearLocs.Count > 0) BuildSearchWindow();
        }

        internal void LocateCurrent()
        {
            // Player system ids are "S" plus the number; a different system is switched to and its
            // icons rebuilt first.
            if (Player.currentStarSystemID != "S" + currentItem.SystemID)
            {
                LevelEditorManager.SetSystemID(currentItem.SystemID);
                
                BuildMapCaps();
            }
            
            Vector3 pos = currentSystem.loc.Find(x => x.id == currentItem.LocationID).GetMapPosition();
            // The location's map position is scaled by the current zoom before scrolling.
            pos *= LevelEditorManager.GetZoom();
            
            mapScroll.ScrollTo(pos.x, pos.y);
            
            // The item is also treated as ILogicIdentifiable to get the id of the fleet to ping.
            string fleetID = (currentItem as ILogicIdentifiable).GetID();
            
            fleetMap.PingFleet(fleetID);
        }
        
        public static bool FilterSingleSpaceItem(ILogicIdentifiable identifiable)
        {
            return !LE_LI_FilteredLogicList.DefaultFilterStructures(identifiable);
        }
    }
}
