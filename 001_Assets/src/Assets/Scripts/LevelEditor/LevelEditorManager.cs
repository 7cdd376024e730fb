/*
 * Sets up the level editor scene and switches between the galaxy map, the star-system map and the
 * three UI panels. Awake stores the singleton, clears star-click listeners, fills the inspector
 * list, sets the input camera, resets the space map, runs universe logic and creates a clickable
 * icon for each star system. A star click goes to a pending OnStarClick listener once, or else
 * switches to that system. The static helpers go through instance, so they need Awake to have run.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace LevelEditor
{
    public class LevelEditorManager : MonoBehaviour
    {
        public delegate void StarClicked(string ssId);
        
        /// <summary>
        /// One-shot listener: ClickStarSystem and CloseMap clear it after use.
        /// </summary>
        public static event StarClicked OnStarClick;
        
        public static LevelEditorManager instance;
        
        public enum MapType
        {
            Star,
            Galaxy
        }
        
        public enum UI
        {
            Level,
            Logic,
            Menu
        }

        [SerializeField] private GameObject map;
        [SerializeField] private GameObject closeGalaxyMap;
        [SerializeField] private Transform galaxyMap;
        [SerializeField] private Transform holder;
        [SerializeField] private Camera galaxyCamera;
        [SerializeField] private MUI_click_ShowHideObjects clickGalaxyButton;
        [SerializeField] private MUI_click_ShowHideObjects clickMapButton;
        
        [SerializeField] private GameObject levelUI;
        [SerializeField] private GameObject logicUI;
        [SerializeField] private GameObject menuUI;
        [SerializeField] private GameObject editorUI;
        
        [SerializeField] private GameObject starIcon;
        
        private void Awake()
        {
            instance = this;

            // The event is static, so listeners from an earlier scene load are dropped here.
            OnStarClick = null;
            
            // Fills the list used by LevelEditorInspector.Find.
            LevelEditorInspector.Init();
            
            MUI_Input.SetCamera(galaxyCamera);
            MUI_Input.AddLayer("UI");

            if (Project.IsTesting) LevelEditorTestingSaver.SaveLocationName();

            SpaceMap.Reset();
            
            Universe.ExecuteLogic();
            
            InitMap();
            
            PlaneCamera.t = new GameObject("PlaneCameraT").transform;
            PlaneCamera.t.position = new Vector3(2000, 0, 0);

            Time.timeScale = 1;
        }
        
        public static float GetZoom()
        {
            // Zoom is read from the holder's x scale.
            return instance.holder.localScale.x;
        }
        
        public static float GetGalaxyZoom()
        {
            return instance.galaxyMap.localScale.x;
        }

        public static Vector3 GetOffset()
        {
            // Offset between the map and the icon holder, kept in the plane by zeroing z.
            Vector3 off = instance.map.transform.position - instance.holder.position;
            off.z = 0;
            return off;
        }

        internal void ClickStarSystem(string systemId)
        {
            if (OnStarClick != null)
            {
                // A pending listener takes the click in place of switching systems and is then
                // cleared.
                OnStarClick(systemId);
                
                OnStarClick = null;
                return;
            }
            
            SwitchToStarSystem(systemId);
        }

        public static void SetMapType(MapType type)
        {
            if (type == MapType.Galaxy)
            {
                instance.clickGalaxyButton.Click();
            }
            else
            {
                instance.clickMapButton.Click();
            }
        }
        
        public void SwitchToStarSystem(string systemId)
        {
            Player.currentStarSystemID = systemId;
            
            // Closes the galaxy map by sending Click to its close object.
            if (instance.closeGalaxyMap.activeInHierarchy) instance.closeGalaxyMap.SendMessage("Click");
            
            // Turning the map off and on again runs its components' OnDisable and OnEnable for the
            // new system.
            map.SetActive(false);
            map.SetActive(true);
        }
        
        internal void HideGalaxyMap()
        {
            // Reopens the location chooser when it was in use as the galaxy map closed.
            if (LevelEditorLocationChooser.IsActive) LevelEditorInspector.Find<LevelEditorLocationChooser>().Show();
        }
        
        private float3 CalculatePosition(Vector3 tapPos)
        {
            // Screen point to world, shifted by the offset of whichever container is active,
            // divided by the holder zoom, then converted with Map2Space.
            Vector3 offset = MUI_Input.GetCamera().ScreenToWorldPoint(tapPos);

            if (holder.gameObject.activeInHierarchy) offset += map.transform.position - holder.position;
            else offset += map.transform.position - galaxyMap.position;

            offset /= holder.localScale.x;
            
            return SpaceMap.Map2Space(offset);
        }
        
        private void InitMap()
        {
            Player.currentStarSystemID = "S0";

            map.SetActive(true);
            
            List<StarSystem> list = SpaceMap.GetStarSystemsList();
            
            for(int i = 0; i < list.Count; i++)
            {
                list[i].gameObject = Instantiate(starIcon, galaxyMap); // a star icon on the galaxy map (as RestoreMapScroll places stars)
                // Uses the system's x and z doubled, dropping y: position (10, 5, −3) becomes (20,
                // −6).
                list[i].gameObject.transform.localPosition = new Vector3(list[i].GetPosition().x, list[i].GetPosition().z) * 2;
                list[i].gameObject.SetActive(true);
                // Collider radius is a quarter of the system's scale.
                list[i].gameObject.AddComponent<SphereCollider>().radius = list[i].GetScale() * 0.25f;

                // Clicking the icon calls ClickStarSystem on this object with the system id.
                MUI_click_CallFunction_String c = list[i].gameObject.AddComponent<MUI_click_CallFunction_String>();
                c.objectToCall = gameObject;
                c.param = list[i].id;
                c.functionToCall = "ClickStarSystem";
            }
        }

        internal void CloseMap()
        {
            // With the chooser in use or a listener pending, closing returns to the Logic UI and
            // drops the listener; otherwise it goes to the Menu.
            if (LevelEditorLocationChooser.IsActive || OnStarClick != null)
            {
                OnStarClick = null;
                
                SwitchUI(UI.Logic);
                
                return;
            }
            
            SwitchUI(UI.Menu);
        }

        public static void SwitchUI(UI ui)
        {
            // Every switch clears the chooser's active flag.
            LevelEditorLocationChooser.IsActive = false;
            
            instance.levelUI.SetActive(ui == UI.Level);
            instance.logicUI.SetActive(ui == UI.Logic);
            instance.menuUI.SetActive(ui == UI.Menu);
            // The editor UI shows for Level and Logic and hides for Menu.
            instance.editorUI.SetActive(ui != UI.Menu);
        }

        public static void SetSystemID(int id)
        {
            // Ids get an "S" prefix: 3 becomes "S3".
            instance.SwitchToStarSystem("S" + id);
        }
    }
}
