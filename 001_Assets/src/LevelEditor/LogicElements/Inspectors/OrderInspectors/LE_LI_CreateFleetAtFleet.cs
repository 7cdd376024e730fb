/*
 * Fleet inspector for LogicActionCreateFleetAtFleet, whose location is another logic item rather
 * than a map location. ChangeLocation hides this inspector and opens a filtered list; on selection
 * it copies the chosen item's system ID and ID into fleet, then reopens and repaints.
 * GetLocationName turns the stored ID back into a display name.
 */
using System;
using UnityEngine;

namespace LevelEditor
{
    internal class LE_LI_CreateFleetAtFleet : LE_LI_Fleet
    {
        protected override Type InspectingType
        {
            get
            {
                return typeof(LogicActionCreateFleetAtFleet);
            }
        }

        public override void ChangeLocation()
        {
            Hide();
            LE_LI_FilteredLogicList logicList = LevelEditorInspector.Find<LE_LI_FilteredLogicList>();
            // The predicate drops the inspected fleet's own ID, so a fleet cannot be picked as its
            // own location.
            logicList.Show(null, LE_LI_FilteredLogicList.DefaultSpaceUnits, null, (ILogicIdentifiable id) => id.GetID() != fleet.GetID(), StringComparer.CurrentCultureIgnoreCase);
            logicList.onClose = Show;
            logicList.onSelect = delegate (string id)
            {
                // The system ID is copied from the chosen item along with its ID, so both stay in
                // step.
                ILogicIdentifiable item = LogicEditorManager.GetItem(id);
                ((ILogicLocalizable)fleet).SystemID = (item as ILogicLocalizable).SystemID;
                fleet.createAtLocation = item.GetID();
                Show();
                Repaint();
            };
        }

        protected override string GetLocationName()
        {
            ILogicIdentifiable item = LogicEditorManager.GetItem(fleet.createAtLocation);
            // An ID that GetItem cannot resolve yields an empty name.
            if (item == null)
            {
                return string.Empty;
            }
            return item.Name;
        }
    }
}
