/*
 * Lists every logic item of a given type, filters them through an optional delegate, and reports
 * the chosen item's id through onSelect. Each row is checked with PathValidator against the node
 * being edited. Rows that fail are marked disabled with a message named after the failing
 * attribute. The created flag on each entry records which items were actually built, which
 * SetActiveItem needs to map an id onto a radio row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using LevelEditor;

namespace LevelEditor
{
    public class LE_LI_LogicList : LE_LI_List, IQuestlogInput
    {
        public delegate bool FilterList(ILogicIdentifiable id);
        public delegate void SelectItem(string id);

        private struct Data
        {
            public ILogicIdentifiable identifiable;
            /// <summary>
            /// Set when ItemBuilt builds a row for the entry; entries rejected by the filter stay
            /// false.
            /// </summary>
            public bool created;
        }

        public SelectItem onSelect;

        FilterList filter;
        List<Data> items;

        public void Show(Type type, string title, FilterList filter = null, IComparer<string> sort = null)
        {
            this.filter = filter;

            List<ILogicIdentifiable> validItems = LogicEditorManager.GetItems(type);

            // All items start unbuilt. The base Show then builds rows and sets created for the
            // ones that pass the filter.
            items = new List<Data>(validItems.Count);
            for(int i = 0; i < validItems.Count; ++i)
            {
                Data item;
                item.created    = false;
                item.identifiable = validItems[i];

                items.Add(item);
            }

            Show(title, items.Count, sort);
        }

        protected override void ItemBuilt(WindowItem item, int idx)
        {
            Data data = items[idx];
            // Data is a struct, so the changed copy has to be stored back into the list.
            data.created = true;
            items[idx] = data;

            // Line breaks become spaces so the name fits on one row.
            item.textMeshes[0].text = items[idx].identifiable.Name.Replace('\n', ' ').Replace('\r', ' ');

            LogicEditorNode node = ((LogicAction)items[idx].identifiable).Node;

            if (node != null)
            {
                PathValidator.Attribute att = PathValidator.Validate(LogicEditorManager.CurrentNode.node, node.node);

                item.objects[0].GetComponent<LogicEditorValidationInfo>().Set(att);

                if (att != PathValidator.Attribute.OK)
                {
                    // IsSelf is dropped from the message. If Disposed is set, it alone picks the
                    // message; otherwise the remaining flags do. IsSelf plus Disposed gives
                    // "tEditorItemDisposed".
                    att &= ~PathValidator.Attribute.IsSelf;
                    PathValidator.Attribute stateAtt = att & PathValidator.Attribute.Disposed;
                    if(stateAtt == 0)
                    {
                        stateAtt = att;
                    }

                    DisableItem(item, "tEditorItem"+ stateAtt.ToString());
                }
            }
        }

        override protected bool FilterItems(int idx)
        {
            if (filter == null)
                return true;

            return filter(items[idx].identifiable);
        }

        protected override void ConfirmSelection(int idx)
        {
            if (onSelect != null)
            {
                // Reports the item's id, then refreshes the current node's title to match the new
                // choice.
                onSelect(items[idx].identifiable.GetID());
            }

            LogicEditorManager.CurrentNode.UpdateTitle();
        }

        protected override void DeleteSelection(int idx)
        {
            Debug.LogError("Cannot delete logical listitem " + idx, gameObject);
        }

        public virtual void SetActiveItem(ILogicNodeIdentifying identifying, int indexedId = 0)
        {
            // indexedId picks which of the node's identifiers to match; 1 selects the second one.
            string id = LogicHelper.GetIndexedIdentifiable(identifying, indexedId);

            int radioIdx = 0;

            for(int i = 0; i < items.Count; ++i)
            {
                // Radio rows exist only for built entries, so radioIdx counts only those. If entry
                // 0 was filtered out and entry 2 matches, radio row 1 is activated.
                if (items[i].created)
                {
                    if (items[i].identifiable.GetID() == id)
                    {
                        base.SetActiveItem(radioIdx);
                        break;
                    }
                    ++radioIdx;
                }
            }
        }
    }
}
