/*
 * Edits the list of ships that a player-fleet logic action adds, building on the shared group-ship
 * inspector. Each change in the ship picker is written straight into action.items and then handed
 * to the base class. Premium ships are hidden from the picker. The fleet may never become empty,
 * and its station can only be chosen among dockable units.
 */
namespace LevelEditor
{
	internal class LE_LI_PlayerShipFleet : LE_LI_GroupShip<PlayerAddGroupShipFleet>
	{
		/// <summary>
		/// Returning true makes the shared picker leave premium ships out of the choices for this
		/// fleet.
		/// </summary>
		protected override bool HidePremiumShips { get { return true; } }

		protected override void ItemBuilt(int idx, UnityEngine.Component c)
		{
			// The cast assumes the list prefab's component is a WindowItem; the first text mesh
			// shows the ship name.
			WindowItem item = (WindowItem)c;

			var isi = action.items[idx];

			ePlayerShip ship = isi.ship;
			// ePlayerShip values are cast to eShip, so both enums must share numbering for the
			// name lookup to match.
			item.textMeshes[0].text = ShipsManager.GetShipName((eShip)ship);

			base.ItemBuilt(idx, c);
		}

		protected override void Select(int idx)
		{
			base.Select(idx);

			var isi = action.items[idx];
			// base.Select runs first, so the drawer is updated after the selection is recorded.
			drawer.SetCurrentShip((eShip)isi.ship);
		}

		protected override void ChangeShip(eShip id)
		{
			// The model is updated before base.ChangeShip, so any refresh in the base class reads
			// the new ship.
			action.items[currentIdx].ship = (ePlayerShip)id;
			base.ChangeShip(id);
		}

		protected override void AddShip(eShip id)
		{
			// The new entry is appended to the end of the list, and then the base class handles
			// the view.
			var isi = new LogicActionAddPlayerShipFleet();
			isi.ship = (ePlayerShip)id;
			action.items.Add(isi);

			base.AddShip(id);
		}

		protected override void RemoveShip(eShip ship)
		{
			// With one entry left, removal is refused and an alert is shown, so the fleet keeps at
			// least one ship.
			if (action.items.Count == 1) {
				LevelEditorAlert.ShowMessage(Trl.Get("tCannotRemoveLast"));
				return;
			}

			base.RemoveShip(ship);
		}

		protected override void SelectStationPick(LE_LI_FilteredLogicList list)
		{
			// Only units whose ILogicDockable.IsDockable is true are offered; anything that is not
			// dockable is filtered out.
			list.Show(
				"tChooseStation",
				LE_LI_FilteredLogicList.DefaultSpaceUnits,
				null,
				id => (id as ILogicDockable)?.IsDockable ?? false,
				System.StringComparer.CurrentCultureIgnoreCase
				);

			// select current station if has one
			list.SetActiveItem(action, 0);
		}
	}
}
