/*
 * Player-ship variant of the group-ship inspector. Its entries are player ships, premium ships are
 * hidden in the drawer, and the last entry can't be removed.
 */
using UnityEngine;

namespace LevelEditor
{
    class LE_LI_PlayerShip : LE_LI_GroupShip<PlayerAddGroupShip>
    {
        protected override bool HidePremiumShips
        {
            get
            {
                return true;
            }
        }

        protected override void ItemBuilt(int idx, Component c)
        {
            WindowItem item = ((WindowItem)c);

            ePlayerShip shipId = action.items[idx].ship;

            item.textMeshes[0].text = ShipsManager.GetShipName((eShip)shipId);
            base.ItemBuilt(idx, c);
        }

        protected override void Select(int idx)
        {
            base.Select(idx);

            // The drawer is primed with the selected entry's ship after the base has opened it.
            drawer.SetCurrentShip((eShip)action.items[idx].ship);
        }

        protected override void ChangeShip(eShip id)
        {
            // Write the new ship first; the base then repaints the rows from the list.
            action.items[currentIdx].ship = (ePlayerShip)id;
            base.ChangeShip(id);
        }

        protected override void AddShip(eShip id)
        {
            LogicActionAddPlayerShipNow addShip = new LogicActionAddPlayerShipNow();
            addShip.ship = (ePlayerShip)id;
            // Appended before the base repaints, so the new row appears at the end.
            action.items.Add(addShip);
            base.AddShip(id);
        }

        protected override void RemoveShip(eShip ship)
        {
            // Keeps at least one entry: removing the only ship shows an alert and leaves the list
            // unchanged.
            if (action.items.Count == 1)
            {
                LevelEditorAlert.ShowMessage(Trl.Get("tCannotRemoveLast"));
                return;
            }

            base.RemoveShip(ship);
        }

        protected override void SelectStationPick(LE_LI_FilteredLogicList list)
        {
            
        }
    }
}
