/*
 * Edits an A_FleetAddShip action: which fleet it targets and the ships it adds, kept in the same
 * parallel arrays (ships, count, models) that a fleet uses. Show stores the action and redraws.
 * Repaint looks up the target fleet, whose own ships are listed as display-only rows next to the
 * action's ships. currentIdx selects an action row, or -1 for none. AddShip wires the drawer for
 * appending, and ChangeShip reuses that wiring but sends picks to overwrite the chosen row.
 */
using UnityEngine;
using UI;

using math = Unity.Mathematics.math;

namespace LevelEditor
{
	internal class LE_LI_FleetAddShip : LogicEditorInspector
	{
		[SerializeField] private TextMesh tmTitle;
		[SerializeField] private TextMesh tmFleet;
		
		[SerializeField] private WindowItem itemPrefab;
		
		[SerializeField] private Button btnFleet;
		[SerializeField] private LogicEditorValidationInfo validate;

		[SerializeField] private MUI_ClippedScroll scrollFleet;
		[SerializeField] private MUI_ClippedScroll scrollAction;

		[SerializeField] private Transform posFleet;
		[SerializeField] private Transform posAction;

		[SerializeField] private LevelEditorFleetShipDrawer drawer;

		private A_CreateFleet fleet;
		private A_FleetAddShip action;

		private int currentIdx = -1;

		protected override System.Type InspectingType => typeof(A_FleetAddShip);

		public override void Show(object _entity)
		{
			base.Show(_entity);

			// Selection survives showing the same action again but resets for another one, since
			// currentIdx indexes this action's arrays.
			if (!ReferenceEquals(action, _entity)) currentIdx = -1;
			action = (A_FleetAddShip)_entity;
			tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(action);
			
			Repaint();
			DrawFleetList();
			DrawActionList();
		}

		private void Repaint()
		{
			// The fleet is looked up again on every Repaint, so the fleet list and the big-ship
			// checks follow the action's current fleetID; it is null when no fleet is chosen.
			fleet = LogicEditorManager.GetItem<A_CreateFleet>(action);
			if (fleet != null)
			{
				tmFleet.text = fleet.Name;
				validate.Set(fleet);
				btnFleet.SetIcon(LogicIcons.EditorMain.Find);
			}
			else
			{
				tmFleet.text = Trl.Get("tChooseFleet");
				validate.gameObject.SetActive(false);
				btnFleet.SetIcon(LogicIcons.EditorMain.Plus);
			}
		}

		private void DrawFleetList()
		{
			Window.EmptyHolder(scrollFleet);

			if (fleet == null) return;

			Window.BuildListGrid(
				fleet.ships.Length, 1, 0, 1.25f, Window.GridAlignment.Side,
				scrollFleet,
				posFleet,
				itemPrefab,
				null, (idx, component) =>
				{
					LE_LI_Fleet.ItemBuilt(idx, component, fleet.ships[idx], fleet.count[idx], fleet.models[idx]);
					// The collider is removed so the fleet's rows are display-only.
					Destroy(component.GetComponent<Collider>());
				}
			);
		}

		private void DrawActionList()
		{
			Window.EmptyHolder(scrollAction);

			Window.BuildListGrid(
				action.ships.Length, 1, 0, 1.25f, Window.GridAlignment.Side,
				scrollAction,
				posAction,
				itemPrefab,
				null, (idx, component) => LE_LI_Fleet.ItemBuilt(idx, component, action.ships[idx], action.count[idx], action.models[idx])
			);
		}

		internal void ChooseFleet()
		{
			Hide();
			
			var window = LevelEditorInspector.Find<LE_LI_LogicList>();
			window.Show(typeof(A_CreateFleet), Trl.Get("tChooseFleet"));
			window.onClose = Show;
			window.onSelect = SelectFleet;
		}

		internal void AddShip()
		{
			Hide();
			
			drawer.Show();
			drawer.onClose = Show;
			drawer.canSelect = CanAddShip;
			drawer.onSelect = AddShip;
			drawer.onDelete = DeleteShip;
			drawer.onPresetChanged = SetPreset;
			drawer.onCountChanged = SetCount;
		}

		/// <summary>
		/// After AddShip wires the drawer, picks go to ChangeShip(eShip) and replace row idx;
		/// delete, preset and count stay wired to DeleteShip, SetPreset and SetCount.
		/// </summary>
		internal void ChangeShip(int idx)
		{
			currentIdx = idx;
			
			AddShip();
			
			drawer.canSelect = CanChangeShip;
			drawer.onSelect = ChangeShip;

			drawer.SetCurrentShip(action.ships[idx]);
			
			if (IsBigShip()) drawer.SetPresetID(action.models[idx]);
			else drawer.SetCount(action.count[idx]);
		}

		private void DeleteShip(eShip shipId)
		{
			// Deletes only when the drawer's ship matches the selected row, copying the arrays
			// around currentIdx; e.g. removing index 0 of 3 rows moves old rows 1 and 2 to 0 and
			// 1.
			if (action.ships[currentIdx] != shipId) return;
			
			var prevShips = action.ships;
			var prevCount = action.count;
			var prevModels = action.models;
			
			action.ships = new eShip [prevShips.Length - 1];
			action.count = new int [prevCount.Length - 1];
			action.models = new int [prevModels.Length - 1];
			
			for(int i = 0; i < currentIdx; i++)				
			{
				action.ships[i] = prevShips[i];
				action.count[i] = prevCount[i];
				action.models[i] = prevModels[i];
			}
			
			for(int i = currentIdx + 1 ; i < prevShips.Length; i++)				
			{
				action.ships[i - 1] = prevShips[i];
				action.count[i - 1] = prevCount[i];
				action.models[i - 1] = prevModels[i];
			}
			
			currentIdx = -1;
			DrawActionList();
			SetDirty();
		}

		private void SelectFleet(string id)
		{
			var prevId = action.fleetID;
			var prevFleet = fleet;
			
			action.fleetID = id;
			fleet = LogicEditorManager.GetItem<A_CreateFleet>(action);

			// The new fleet is kept unless this action adds big ships and the total then exceeds
			// 12. CountBigShips counts A_FleetAddShip nodes whose fleetID matches, which can
			// include this action now that its fleetID is set. On refusal the previous fleetID and
			// fleet are restored.
			if (CountThisBigShips() > 0 && CountBigShips() > 12)
			{
				action.fleetID = prevId;
				fleet = prevFleet;
				Dialogue.Show(Trl.GetFormat("tEditorMaxBigShipsInFleetInfoFormat", 12.ToString()));
			}
			
			Repaint();
			DrawFleetList();
			SetDirty();
		}

		public bool CanAddShip(eShip ship, int cnt)
		{
			// Refuses a big ship at 12 big ships over the target fleet and its actions; with no
			// fleet chosen CountBigShips returns 0.
			if (IsBigShip(ship) && CountBigShips() >= 12)
			{
				Dialogue.Show(Trl.GetFormat("tEditorMaxBigShipsInFleetInfoFormat", 12.ToString()));
				return false;
			}

			return true;
		}

		private void AddShip(eShip id)
		{
			// The three arrays grow together; the new row gets count 1 and model 0 and becomes the
			// selection, so drawer count and preset edits apply to it.
			System.Array.Resize(ref action.ships, action.ships.Length + 1);
			System.Array.Resize(ref action.count, action.count.Length + 1);
			System.Array.Resize(ref action.models, action.models.Length + 1);
		 
			action.ships[action.ships.Length - 1] = id;
			action.count[action.count.Length - 1] = 1;
			action.models[action.models.Length - 1] = 0;

			currentIdx = action.ships.Length - 1;
			
			Repaint();
			DrawActionList();
			SetDirty();
		}

		private bool CanChangeShip(eShip ship, int cnt)
		{
			// Only a change from Minor to big raises the total, so only that case is checked
			// against the cap.
			if (IsBigShip(ship) && !IsBigShip(action.ships[currentIdx]) && CountBigShips() >= 12)
			{
				Dialogue.Show(Trl.GetFormat("tEditorMaxBigShipsInFleetInfoFormat", 12.ToString()));
				return false;
			}

			return true;
		}

		private void ChangeShip(eShip id)
		{
			action.ships[currentIdx] = id;
			// A row that becomes a big ship has its count reset to 1.
			if (ShipsManager.GetGroup(id) != ShipsManager.Group.Minor) action.count[currentIdx] = 1;

			Repaint();
			DrawActionList();
			SetDirty();
		}

		private void SetPreset(int id)
		{
			if (!IsBigShip()) return;
			
			action.models[currentIdx] = id;
			// The existing row's label is updated in place instead of rebuilding the list.
			scrollAction.container.transform.GetChild(currentIdx).GetComponent<WindowItem>().textMeshes[1].text = $"M{id}";
			SetDirty();
		}

		private void SetCount(int count)
		{
			if (currentIdx == -1 || IsBigShip()) return;

			// Clamped to 1..100, e.g. 0 becomes 1; only Minor rows get here.
			int cnt = math.clamp(count, 1, 100);
			action.count[currentIdx] = cnt;
			
			scrollAction.container.transform.GetChild(currentIdx).GetComponent<WindowItem>().textMeshes[1].text = action.count[currentIdx].ToString();
			SetDirty();
		}

		private bool IsBigShip()
		{
			if (currentIdx == -1) return false;
			
			return IsBigShip(action.ships[currentIdx]);
		}

		private bool IsBigShip(eShip ship)
		{
			return ShipsManager.GetGroup(ship) != ShipsManager.Group.Minor;
		}

		private int CountBigShips() => LE_LI_Fleet.CountBigShips(fleet);

		/// <summary>
		/// Counts only this action's big ships; SelectFleet uses it to skip the cap check when the
		/// action adds none.
		/// </summary>
		private int CountThisBigShips()
		{
			int bigCount = 0;

			if (action == null) return bigCount;
			
			for (int i = 0; i < action.ships.Length; i++)
			{
				if (IsBigShip(action.ships[i])) bigCount += action.count[i];
			}

			return bigCount;
		}
	}
}
