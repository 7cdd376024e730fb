/*
 * Manages the editor's inspector windows. Current tracks the open ones, and static input hooks
 * close them all on a click outside them, or hide them during a drag that starts outside them and
 * show them again when the drag ends. OnEnable adds an inspector to Current and hooks the click
 * and drag handlers for the first one opened; OnDisable and HideImmedietly remove it and unhook
 * them for the last one. Showing locks MUI_Scroll and stamps the frame time, so the click that
 * opened an inspector is not taken as an outside click. Init must run before Find, which searches
 * the list Init fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace LevelEditor
{
    public class LevelEditorInspector : Window
    {
        /// <summary>
        /// Every inspector under the input camera, inactive ones included, minus those tagged
        /// CUSTOM_TAG; filled by Init and searched by Find.
        /// </summary>
        public static List<LevelEditorInspector> inspectors = new List<LevelEditorInspector>();
        
        /// <summary>
        /// Inspectors now shown, in opening order; the click and drag handlers walk it from the
        /// most recent one.
        /// </summary>
        public static List<LevelEditorInspector> Current { get; } = new List<LevelEditorInspector>();

        [SerializeField] private bool allowBackgroundDrag;
        
        public Action onClose;

        public Action onDisable;
        
        public Action onEnable;
        
        /// <summary>
        /// Set while HideAll or HideOther runs, so Show and the OnEnable bookkeeping do nothing
        /// until they finish.
        /// </summary>
        private static bool disableInternalShow;

        public static InspectorChanged inspectorChanged;
        
        public delegate void InspectorChanged(LevelEditorInspector inspector);

        private const string CUSTOM_TAG = "LECustomInspector";

        protected virtual void Awake()
        {
        }
        
        protected virtual void OnDisable()
        {
            // The scroll lock is released only when this inspector is the sole entry or Current is
            // already empty.
            if (Current.Count <= 1 && MUI_Scroll.Locked)
            {
                if (Current.Count == 1 && Current[0] == this) MUI_Scroll.Locked = false;
                else if (Current.Count == 0)  MUI_Scroll.Locked = false;
            }
            discardClick = 0;

            onDisable?.Invoke();

            if (LogicEditorManager.CurrentNode != null) LogicEditorManager.CurrentNode.DelayedUpdateIcon();

            // TestDrag sets dontClear for a temporary hide: the inspector stays in Current so
            // RestoreVisibility can show it again, and the flag is used up here.
            if (dontClear)
            {
                dontClear = false;

                return;
            }
            
            // Any other disable counts as closing and removes the inspector from Current.
            HideImmedietly();
        }
        
        protected virtual void OnEnable()
        {
            onEnable?.Invoke();

            if (disableInternalShow) return;
            
            dontClear = false;

            // Handlers are attached only when the first inspector opens; removing them before
            // adding keeps them from being attached twice.
            if (Current.Count == 0 && allowBackgroundDrag)
            {
                MUI_Input.beforeClick -= TestInsideClick;
                MUI_Input.dragBegin -= TestDrag;
                MUI_Input.beforeClick += TestInsideClick;
                MUI_Input.dragBegin += TestDrag;
            }
            
            if(!Current.Contains(this)) Current.Add(this);

            inspectorChanged?.Invoke(this);

            // The error button starts hidden and is set by UpdateErrorButton one frame later.
            SimpleNodeErrorButton comp = gameObject.GetComponentInChildren<SimpleNodeErrorButton>(true);
            if (comp != null)
            {
                comp.gameObject.SetActive(false);
                StartCoroutine(UpdateErrorButton(comp));
            }
        }

        private IEnumerator UpdateErrorButton(SimpleNodeErrorButton errorButton)
        {
            yield return null;

            if (LogicEditorManager.CurrentNode != null && LogicEditorManager.CurrentNode.node != null)
            {
                // Shown only when ValidateData returns at least one entry; with no current node it
                // stays hidden.
                errorButton.gameObject.SetActive(LogicManager.ValidateData(LogicEditorManager.CurrentNode).Length > 0);
            }
        }

        /// <summary>
        /// Unlike Hide, this skips onClose; it unhooks the input handlers when this is the last
        /// open inspector.
        /// </summary>
        public void HideImmedietly()
        {
            if (!Current.Contains(this)) return;

            if (Current.Count <= 1 && allowBackgroundDrag)
            {
                MUI_Input.beforeClick -= TestInsideClick;
                MUI_Input.dragBegin -= TestDrag;
            }

            Current.Remove(this);

            Hide_Internal();
        }
        
        public virtual void Apply()
        {
            Hide();
        }

        public override void Show()
        {
            if (disableInternalShow) return;

            Show_Internal();
        }
        
        public override void Show(object _entity)
        {
            if (disableInternalShow) return;

            Show_Internal();
        }

        private void Show_Internal()
        {
            MUI_Scroll.Locked = true;

            // TestInsideClick compares this stamp with Time.unscaledTime, so a click in this same
            // frame does not close the window.
            discardClick = Time.unscaledTime;
            
            base.Show();
        }

        private void Hide_Internal()
        {
            // Deactivating runs OnDisable, which does the Current bookkeeping.
            gameObject.SetActive(false);
        }
        
        public override void Hide()
        {
            onClose?.Invoke();

            Hide_Internal();
        }

        public static void Init()
        {
            Current.Clear();
            
            inspectors.Clear();

            MUI_Input.GetCamera().gameObject.GetComponentsInChildren(true, inspectors);

            inspectors.RemoveAll((x) => x.CompareTag(CUSTOM_TAG));
        }
        
        private static void TestInsideClick()
        {
            if (Current.Count == 0) return;
            if (MUI_Input.MUIObject != null) return;

            bool discard = false;
            
            // An inspector stamped this frame uses up its stamp and suppresses the close; a click
            // inside any other open inspector returns at once.
            for (int i = Current.Count - 1; i >= 0; --i)
            {
                if (Current[i].discardClick == Time.unscaledTime)
                {
                    Current[i].discardClick = 0;
                    discard = true;

                    continue;
                }
                
                if (MUI_Input.IsWithinObject(Current[i].transform)) return;
            }
            
            if (discard) return;
            
            HideAll();
        }

        private bool dontClear;
        
        /// <summary>
        /// Time stamp set by Show_Internal; zero means no click is pending.
        /// </summary>
        private float discardClick;

        private static void TestDrag()
        {
            if (Current.Count == 0) return;
            
            for (int i = Current.Count - 1; i >= 0; --i)
            {
                if (MUI_Input.IsWithinObject(Current[i].transform)) return;
            }

            for (int i = Current.Count - 1; i >= 0; --i)
            {
                // dontClear keeps each one in Current while it is hidden.
                Current[i].dontClear = true;
                Current[i].Hide_Internal();
            }

            MUI_Scroll.Locked = false;

            MUI_Input.dragEnd += RestoreVisibility;
        }
        
        private static void RestoreVisibility()
        {
            // Unsubscribes first, so this runs once per drag.
            MUI_Input.dragEnd -= RestoreVisibility;

            for (int i = 0; i < Current.Count; i++)
            {
                Current[i].Show_Internal();
            }
        }

        public static void HideAll()
        {
            disableInternalShow = true;

            for (int i = Current.Count - 1; i >= 0; --i)
            {
                Current[i].Hide();
                // Each Hide removes an entry through OnDisable, so the list shrinks while it is
                // walked; clamping keeps i in range. With three open, i=2 hides the last one,
                // Count drops to 2, and i moves on to 1.
                i = math.min(i, Current.Count);
            }
            
            disableInternalShow = false;
        }
        
        public static void HideOther(LevelEditorInspector current)
        {
            disableInternalShow = true;

            for (int i = Current.Count - 1; i >= 0; --i)
            {
                if (Current[i] != current) Current[i].Hide();
            }

            // Active comes from Window; it is hidden as well when it is not the kept inspector.
            if (Active != null && Active != current) Active.Hide();
            
            disableInternalShow = false;
        }
        
        /// <summary>
        /// Find LevelEditorInspector of type T
        /// </summary>
        /// <typeparam name="T">Inspector type</typeparam>
        public static T Find<T>() where T : LevelEditorInspector
        {
            // Matches the exact type only, so subclasses of T are not returned; gives null when
            // nothing matches or Init has not run.
            for (int i = inspectors.Count - 1; i >= 0; --i)
            {
                if (inspectors[i].GetType() == typeof(T)) return (T) inspectors[i];
            }
            
            return default;
        }
        
        /// <summary>
        /// Find LevelEditorInspector by type
        /// </summary>
        /// <param name="type">Inspector type</param>
        public static LevelEditorInspector Find(Type type)
        {
            for (int i = inspectors.Count - 1; i >= 0; --i)
            {
                if (inspectors[i].GetType() == type) return inspectors[i];
            }
            
            return null;
        }
    }
}
