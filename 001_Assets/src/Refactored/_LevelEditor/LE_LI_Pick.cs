/*
 * Lets a logic node choose its target from a list of logic items, and stores the chosen id as the
 * node's identifier. Show opens either the plain logic list for one type or the filtered list over
 * several group types. It preselects the current id and returns that list's window rather than
 * this inspector. The selection comes back through SetID.
 */
using UnityEngine;
using System;

namespace LevelEditor
{
    class LE_LI_Pick : LogicEditorInspector
    {
        ILogicNodeIdentifying identifying;
        LogicEditorNode node;

        private Window Show(LogicEditorNode node, string title, System.Type type = null, Type[] groupTypes = null, LE_LI_LogicList.FilterList filter = null)
        {
            this.node = node;
            identifying = LogicHelper.GetIdentifying(node);
            LE_LI_LogicList list;
            // Group types switch to the filtered list; otherwise a single type is listed. Both
            // sort names ignoring case in the current culture.
            if (groupTypes == null)
            {
                list = LevelEditorInspector.Find<LE_LI_LogicList>();
                list.Show(type, title, filter, StringComparer.CurrentCultureIgnoreCase);
            }
            else
            {
                LE_LI_FilteredLogicList filteredList = LevelEditorInspector.Find<LE_LI_FilteredLogicList>();
                filteredList.Show(title, groupTypes, null, filter, StringComparer.CurrentCultureIgnoreCase);

                list = filteredList;
            }

            list.onSelect = SetID;

            // Only an existing id is highlighted; an empty one leaves no row active.
            if(!string.IsNullOrEmpty(identifying.Identifying))
            {
                list.SetActiveItem(identifying);
            }

            return list;
        }

        public Window Show(LogicEditorNode node, System.Type type = null, Type[] groupTypes = null, LE_LI_LogicList.FilterList filter = null)
        {
            // Without an explicit title, the node's name heads the list.
            return Show(node, node.Name, type, groupTypes, filter);
        }

        public Window Show(LogicEditorNode node, ILogicNodePicker picker)
        {
            Type[] types = null;

            // Only pickers that also implement the group interface supply group types.
            ILogicNodeGroupPicker groupPicker = picker as ILogicNodeGroupPicker;
            if(groupPicker != null)
            {
                types = groupPicker.GroupTypes;
            }

            if (picker.Title == null)
            {
                return Show(node, picker.PickType, types, picker.FilterPickList);
            }
            else
            {
                return Show(node, picker.Title, picker.PickType, types, picker.FilterPickList);
            }
        }

        private void SetID(string id)
        {
            identifying.Identifying = id;
            // Refreshes the node from its new identifier, then hides this inspector.
            LogicEditorManager.UpdateIdentifiable(node, false);
            Hide();
        }
    }
}
