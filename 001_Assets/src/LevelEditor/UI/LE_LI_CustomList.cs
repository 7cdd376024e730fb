/*
 * List window over a plain string array that reports choices by index. Show stores the names, an
 * optional visibility filter and an optional disabled-item filter, then calls the base Show with
 * the title, count and sort. ItemBuilt fills each row from names and from an optional second text,
 * and disables rows that the disabled filter rejects. Confirm and delete hand the row index to
 * onSelect or onDelete.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace LevelEditor
{
    public class LE_LI_CustomList : LE_LI_List
    {
        public delegate bool FilterList(int idx);

        public delegate void SelectItem(int idx);

        public delegate bool FilterDisabledList(int idx, out string msg);

        public SelectItem onSelect;

        public SelectItem onDelete;

        private FilterList filter;

        private FilterDisabledList filterDisabledItems;

        private string[] names;

        private string[] secondText;

        public void Show(string[] names, string title, FilterList filter = null, IComparer<string> sort = null, FilterDisabledList filterDisabledItems = null)
        {
            this.filter = filter;
            this.filterDisabledItems = filterDisabledItems;
            this.names = names;
            Show(title, names.Length, sort);
            // secondText is reset on every Show, so SetSecondText must be called after Show to
            // take effect.
            secondText = null;
        }

        public void SetSecondText(string[] text)
        {
            secondText = text;
        }

        protected override void ItemBuilt(WindowItem item, int idx)
        {
            // Line breaks become spaces so each name stays on one line.
            item.textMeshes[0].text = names[idx].Replace('\n', ' ').Replace('\r', ' ');
            if (secondText != null)
            {
                // secondText is indexed like names, so it needs at least as many entries.
                item.textMeshes[1].text = secondText[idx];
                item.textMeshes[1].gameObject.SetActive(value: true);
            }
            // A false return disables the row and passes its msg to DisableItem.
            if (filterDisabledItems != null && !filterDisabledItems(idx, out var msg))
            {
                DisableItem(item, msg);
            }
        }

        protected override bool FilterItems(int idx)
        {
            // Without a filter every index is kept.
            if (filter == null)
            {
                return true;
            }
            return filter(idx);
        }

        protected override void ConfirmSelection(int idx)
        {
            onSelect?.Invoke(idx);
        }

        protected override void DeleteSelection(int idx)
        {
            onDelete?.Invoke(idx);
        }
    }
}
