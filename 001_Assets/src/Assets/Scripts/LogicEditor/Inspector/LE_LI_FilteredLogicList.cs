/*
 * Lists logic units one type at a time and lets the user step through a set of type filters. Show
 * stores the types, optional labels, filter and sort, then Repaint sets the filter label and fills
 * the list through the base class's Show for the selected type. NextType and PrevType step the
 * index with wraparound and repaint. The active item is remembered by SetActiveItem so each
 * repaint selects it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor
{
    public class LE_LI_FilteredLogicList : LE_LI_LogicList
    {
        /// <summary>
        /// Ready-made type sets for Show; with no titles, index 0 is labelled with the "all" text
        /// rather than a type name.
        /// </summary>
        public static readonly Type[] DefaultSpaceUnits = 
        {
            typeof(SpaceLogicUnit),
            typeof(A_CreateFleet),
            typeof(A_Create_Space_Station),
            typeof(A_Create_Ground_Station)
        };
        
        public static readonly Type[] SpaceWithJumpgates =
        {
            typeof(SpaceLogicUnit), typeof(A_CreateFleet), typeof(A_Create_Space_Station),
            typeof(A_Create_Ground_Station), typeof(A_CreateJumpgate)
        };
        
        [SerializeField]
        private TextMesh tmFilter;

        private int currentFilterIndex = 0;
        private System.Type[] types;
        private FilterList filter;
        private IComparer<string> sort;
        private string title;

        string[] titles;

        /// <summary>
        /// True for identifiers with PID "SS" or "GS", or a fleet-creation unit that has an outpost
        /// or a depot ship.
        /// </summary>
        public static bool DefaultFilterStructures(ILogicIdentifiable identifiable)
        {
            if (identifiable.PID == "SS" || identifiable.PID == "GS")
                return true;
            A_CreateFleet fc = identifiable as A_CreateFleet;
            if (fc != null)
            {
                if (fc.HasShip(eShip.outpost))
                    return true;
                if (fc.HasShip(eShip.depot))
                    return true;
            }
            return false;
        }

        public void Show(string title, Type[] types, string[] titles = null, FilterList filter = null,
            IComparer<string> sort = null)
        {
            // Forgets the previously selected item so a new list does not select it again.
            identifying = null;
            this.types = types;
            // The filter index survives between calls and resets only when the new array is too
            // short; types must not be empty, because Repaint indexes it.
            if (currentFilterIndex >= types.Length)
                currentFilterIndex = 0;
            this.titles = titles;
            this.filter = filter;
            this.sort = sort;
            this.title = title;

            Repaint();
        }
        
        private void Repaint()
        {
            // When given, titles runs parallel to types and holds translation keys.
            if (titles == null)
                tmFilter.text = currentFilterIndex == 0 ? Trl.Get("tAll") : LogicHelper.GetUnitName(types[currentFilterIndex]);
            else
                tmFilter.text = Trl.Get(titles[currentFilterIndex]);
            Show(types[currentFilterIndex], title, filter, sort);
            // Restores the selection after the list is rebuilt.
            if(identifying != null)
                SetActiveItem(identifying, indexedId);
        }

        ILogicNodeIdentifying identifying;
        int indexedId;

        public override void SetActiveItem(ILogicNodeIdentifying identifying, int indexedId = 0)
        {
            this.identifying = identifying;
            this.indexedId = indexedId;
            base.SetActiveItem(identifying, indexedId);
        }

        internal void NextType()
        {
            // Wraps from the last index to 0; with five types, index 4 goes to 0, and PrevType
            // takes 0 back to 4.
            if (currentFilterIndex >= (types.Length - 1))
                currentFilterIndex = 0;
            else
                ++currentFilterIndex;
            Repaint();
        }

        internal void PrevType()
        {
            if (currentFilterIndex == 0)
                currentFilterIndex = types.Length - 1;
            else
                --currentFilterIndex;
            Repaint();
        }
    }
}
