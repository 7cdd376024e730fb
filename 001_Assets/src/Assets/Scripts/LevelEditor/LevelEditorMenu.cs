/*
 * Drives the main editor menu. Radio-group buttons named after WindowType values open the window
 * at that enum's index in windows, hiding the one shown before. Buttons that need a project stay
 * disabled until Project.OnProjectLoaded delivers one, and are disabled again when it delivers
 * null.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
using UI;

namespace LevelEditor
{
    public class LevelEditorMenu : Window
    {
        public enum WindowType
        {
            Overview,
            New,
            Load,
            Test,
            Logic,
            Map,
            Nations,
            Publish,
            Help
        }
        
        [SerializeField] private GameObject mainMenu;
        [SerializeField] private GameObject currentProjectView;
        
        /// <summary>
        /// Indexed by WindowType value; indexes past the end and null entries are skipped.
        /// </summary>
        [SerializeField] private Window[] windows;
        
        [SerializeField] private RadioGroup btnGroup;

        private static LevelEditorMenu instance;
        
        private void Awake()
        {
            instance = this;
            
            btnGroup.itemChanged += OnToggleChanged;
            Project.OnProjectLoaded += SetupProject;
            
            currentProjectView.SetActive(false);
            ToggleItems(false);
        }
        
        private void OnDestroy()
        {
            Project.OnProjectLoaded -= SetupProject;
        }

        /// <summary>
        /// −1 means no window has been shown yet.
        /// </summary>
        private int currentIdx = -1;

        private void SetupProject(Project p)
        {
            // A null project disables the project buttons again.
            if (p == null)
            {
                ToggleItems(false);
                return;
            }
            
            currentProjectView.SetActive(true);
            
            ToggleItems(true);
            
            // Hides this menu window and turns the main menu on.
            Hide();
            
            mainMenu.SetActive(true);
        }

        private bool toggledItems;
        
        private void ToggleItems(bool toggle)
        {
            toggledItems = toggle;
            
            // New, Load and Help are never disabled here.
            btnGroup.DisableItem(btnGroup.FindItem(WindowType.Overview.ToString()), !toggle);
            btnGroup.DisableItem(btnGroup.FindItem(WindowType.Nations.ToString()), !toggle);
            btnGroup.DisableItem(btnGroup.FindItem(WindowType.Test.ToString()), !toggle);
            btnGroup.DisableItem(btnGroup.FindItem(WindowType.Logic.ToString()), !toggle);
            btnGroup.DisableItem(btnGroup.FindItem(WindowType.Map.ToString()), !toggle);
            // Publish is also disabled while the current campaign is Standard.
            btnGroup.DisableItem(btnGroup.FindItem(WindowType.Publish.ToString()), !toggle || (Project.Current != null && Project.Current.campaignData.type == Campaign.Type.Standard));
        }

        private void OnToggleChanged(int idx)
        {
            var toggle = btnGroup.GetItem(idx);
            
            if (toggle == null) return;

            // The button's GameObject name must parse as a WindowType; other buttons are ignored.
            if (!Enum.TryParse(toggle.gameObject.name, out WindowType type)) return;

            ShowWindow(type);
        }

        private void ShowWindow(WindowType type)
        {
            if (currentIdx != -1 && currentIdx < windows.Length)
            {
                if (windows[currentIdx] != null) windows[currentIdx].Hide();
            }
            
            // The index is stored even when it has no window, so the next switch skips the hide.
            currentIdx = (int) type;

            if (currentIdx < windows.Length)
            {
                if (windows[currentIdx] != null) windows[currentIdx].Show();
            }
        }
        
        public static void OpenWindow(WindowType type)
        {
            instance.ShowWindow(type);
            
            // Also moves the radio group to the matching button.
            instance.btnGroup.SetActiveItem(instance.btnGroup.FindItem(type.ToString()));
        }

        public static void ShowMain()
        {
            instance.gameObject.SetActive(true);
        }
    }
}
