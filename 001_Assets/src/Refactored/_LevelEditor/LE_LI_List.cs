/*
 * Base for scrollable pick lists. Show resets the list, builds one row per accepted item through
 * subclass hooks, optionally sorts rows by title, and initialises a radio group over them. In the
 * default mode a click hides the list and confirms at once. After ShowConfirmButton or
 * ShowDeleteButton the list shrinks to make room for the buttons; a click then only records
 * selectedIdx and raises itemSelected, and Confirm or Delete act on it. Subclasses decide what
 * confirming or deleting an index means and fill each row in ItemBuilt.
 */
using UnityEngine;
using UI;
using System;
using System.Collections.Generic;

namespace LevelEditor
{
    public abstract class LE_LI_List: LevelEditorInspector
    {
        [SerializeField]
        protected MUI_ClippedScroll scroll;
        [SerializeField]
        protected WindowItem listPrefab;
        [SerializeField]
        protected GameObject emptyInfo;
        [SerializeField]
        protected TextMesh titleTm;
        [SerializeField]
        protected Button btnConfirm;
        [SerializeField]
        protected Button btnDelete;

        /// <summary>
        /// Raised with the clicked index, but only in confirm mode.
        /// </summary>
        public ItemSelection itemSelected;

        protected RadioGroup group;
        bool useConfirm;
        /// <summary>
        /// Title comparer set by each Show; null keeps the build order.
        /// </summary>
        IComparer<string> sort;

        /// <summary>
        /// Clip heights of the scroll area: the full height, and the shorter one used while the
        /// confirm or delete buttons are visible.
        /// </summary>
        const float clipSizeNormal  = 8.27f;
        const float clipSizeLimited = 6.84f;
        /// <summary>
        /// Vertical spacing between rows, used both when building and when Sort repositions them.
        /// </summary>
        const float offsetY         = 1.25f;

        /// <summary>
        /// Index recorded by a click in confirm mode. -1 means nothing is selected, so Confirm and
        /// Delete do nothing.
        /// </summary>
        protected int selectedIdx = -1;

        public delegate void ItemSelection(int idx);

        protected abstract void ConfirmSelection(int idx);
        protected abstract void DeleteSelection(int idx);
        protected abstract void ItemBuilt(WindowItem item, int idx);

        protected override void Awake()
        {
            base.Awake();

            group = scroll.container.gameObject.GetComponent<RadioGroup>();
        }

        public void Show(string title, int count, IComparer<string> sort)
        {
            // Clear the handlers left by the previous caller so they don't fire for this use.
            onClose     = null;
            onDisable   = null;
            onEnable    = null;
            this.sort   = sort;
            selectedIdx = -1;

            Show();

            if(titleTm != null)
            {
                titleTm.text = Trl.Get(title);
            }

            // Each Show starts in direct-select mode. Callers that need a confirm button call
            // ShowConfirmButton after Show.
            if (btnConfirm != null && btnConfirm.gameObject.activeSelf)
            {
                HideButton();
            }

            Build(count);
        }

        public void ShowConfirmButton(string title)
        {
            ToggleConfirm();

            btnConfirm.gameObject.SetActive(true);
            btnConfirm.Title = title;
        }

        public void ShowDeleteButton()
        {
            ToggleConfirm();

            btnDelete.gameObject.SetActive(true);
        }

        private void ToggleConfirm()
        {
            group.enableActiveSelection = true;
            useConfirm = true;
            // Shrink the visible area to leave room for the buttons, and let the scroll recompute.
            scroll.scrollSize.y = clipSizeLimited;
            scroll.ContentsChanged();
        }

        public void HideButton()
        {
            group.enableActiveSelection = false;
            useConfirm = false;
            btnConfirm.gameObject.SetActive(false);
            btnDelete.gameObject.SetActive(false);
            // Restores the full height. Show follows this with Build, whose ContentsChanged picks
            // up the new size.
            scroll.scrollSize.y = clipSizeNormal;
        }

        public void SetActiveItem(int idx)
        {
            group.SetActiveItem(idx);
            scroll.ScrollTo(idx);
            scroll.ContentsChanged();
        }

        /// <param name="msg">Trl-message (tEditorItem***)</param>
        protected void DisableItem(WindowItem item, string msg)
        {
            // The row's second object is a marker, and a click on it passes the message key on.
            // Showing it makes Sort treat the row as disabled and move it below the enabled rows.
            item.objects[1].GetComponent<MUI_click_CallFunction_String>().param = msg;
            item.objects[1].SetActive(true);
            item.gameObject.GetComponent<RadioItem>().Toggle(false);
        }

        void Build(int count)
        {
            Window.EmptyHolder(scroll.container.transform, 0);
            // validCount is the number of rows built after FilterItems; only those children are
            // sorted.
            int validCount = Window.BuildListGrid(count, 1, 0f, offsetY, Window.GridAlignment.Side, scroll, listPrefab.transform, listPrefab, FilterItems, BuildItem);

            if(sort != null)
            {
                Sort(validCount);
            }

            // Init runs after sorting, so the radio group sees the final rows.
            group.Init();
            scroll.ContentsChanged();

            if (emptyInfo != null)
                emptyInfo.SetActive(count == 0);
        }

        void BuildItem(int idx, Component c)
        {
            WindowItem item = ((WindowItem)c);
            MUI_click_CallFunction_Int clickInt = item.gameObject.GetComponent<MUI_click_CallFunction_Int>();
            // A reused row may already carry the click component; otherwise add one that calls
            // Select on this object.
            if(clickInt == null)
            {
                clickInt = item.gameObject.AddComponent<MUI_click_CallFunction_Int>();
                clickInt.functionToCall =  "Select";
                clickInt.objectToCall = gameObject;
            }

            // The same index that ItemBuilt receives, so Select and the subclass refer to one data
            // entry.
            clickInt.param = idx;

            ItemBuilt(item, idx);
        }

        void Sort(int count)
        {
            string[] itemTitles = new string[count];
            int[] titleIndices = new int[count];
            int dIdx = 0;
            int dCount = 0;
            int goneItems = 0;            
            WindowItem currentItem;
            Vector3 pos;

            for(int i = 0; i < count; ++i)
            {
                currentItem = scroll.container.transform.GetChild(i).GetComponent<WindowItem>();
                itemTitles[i] = currentItem.textMeshes[0].text;
                titleIndices[i] = i;

                // A row with an inactive marker is enabled. goneItems counts those rows, which
                // sets where the disabled block begins.
                if(currentItem.objects.Length > 1 && currentItem.objects[1] != null)
                {
                    if(!currentItem.objects[1].activeSelf)
                    {
                        ++goneItems;
                    }
                }
            }

            // Sorts the titles and carries each row's child index along, so titleIndices lists the
            // rows in title order.
            Array.Sort(itemTitles, titleIndices, sort);

            float offset = listPrefab.transform.localPosition.y;

            // Disabled rows start below all enabled ones. With offset 0, three enabled rows sit at
            // 0, -1.25 and -2.5, and two disabled rows at -3.75 and -5, each block in title order.
            float disabledOffset = offset - goneItems * offsetY;

            for (int i = 0; i < count; ++i)
            {
                currentItem = scroll.container.transform.GetChild(titleIndices[i]).GetComponent<WindowItem>();

                pos = currentItem.transform.localPosition;

                if (currentItem.objects.Length > 1 && currentItem.objects[1] != null)
                {
                    if(currentItem.objects[1].activeSelf)
                    {
                        pos.y = disabledOffset - (dCount++ * offsetY);
                    }
                    else
                    {
                        pos.y = offset - (dIdx++ * offsetY);
                    }
                }
                else
                {
                    // Rows without a marker take their sorted position directly.
                    pos.y = offset - (i * offsetY);
                }

                // Only positions change; the child order in the container stays as built.
                currentItem.transform.localPosition = pos;
            }
        }

        internal void Select(int idx)
        {
            if (useConfirm)
            {
                // Confirm mode: remember the choice and wait for Confirm or Delete.
                selectedIdx = idx;

                if(itemSelected != null)
                {
                    itemSelected(idx);
                }

                scroll.ContentsChanged();
            }
            else
            {
                // Direct mode: hide first, then let the subclass act on the index.
                Hide();

                ConfirmSelection(idx);
            }
        }

        internal void Confirm()
        {
            if (selectedIdx == -1)
                return;

            Hide();

            ConfirmSelection(selectedIdx);
        }

        internal void Delete()
        {
            if (selectedIdx == -1)
                return;

            Hide();

            DeleteSelection(selectedIdx);
        }

        internal void ShowError(string err)
        {
            // err is a translation key, looked up before it is shown.
            LevelEditorAlert.ShowMessage(Trl.Get(err));
        }

        virtual protected bool FilterItems(int idx)
        {
            return true;
        }
    }
}
