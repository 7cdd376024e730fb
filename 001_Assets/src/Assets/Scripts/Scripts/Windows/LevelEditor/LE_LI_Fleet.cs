/*
 * Edits an A_CreateFleet node in the logic editor: its name, nation, state, creation location and
 * ship list. The ship list is held in three parallel arrays (ships, count, models) that add,
 * remove and change all keep at equal length and matching index. currentIdx is the selected row,
 * or -1 for none. ChangeShip sets it and hands callbacks to the fleet ship drawer, and drawer
 * edits then land in SetShip, RemoveCurrent, SetPreset or SetCount. Big ships (any group but
 * Minor) are capped at 12, counted over this fleet and every A_FleetAddShip node that targets it.
 */
using System;
using UnityEngine;
using UI;
using Math = Unity.Mathematics.math;
using MUI_Title = MUI_setup_TextArea;

namespace LevelEditor
{
	public class LE_LI_Fleet : LogicEditorInspector
	{
        [SerializeField] private WindowItem itemPrefab;
		[SerializeField] private TextMesh fleetNameTm;
		[SerializeField] private TextMesh fleetLocationTm;
		[SerializeField] private TextMesh fleetStateTm;
		[SerializeField] private TextMesh fleetNationTm;
		[SerializeField] private TextMesh tmTitle;
        [SerializeField] private Button btnLocation;
		[SerializeField] private MUI_ClippedScroll scroll;
		[SerializeField] private MUI_InputText nameInput;

        [SerializeField] private LevelEditorFleetShipDrawer drawer;

		[SerializeField] private RadioGroup listGroup;
		[SerializeField] private GameObject nameValidation;

		/// <summary>
		/// Index of the selected row in the parallel arrays, or -1 when nothing is selected;
		/// IsBigShip() returns false for -1, which makes SetCount and SetPreset do nothing.
		/// </summary>
		private int currentIdx = -1;
		protected override System.Type InspectingType => typeof(A_CreateFleet);
		public A_CreateFleet fleet;

		protected override void Awake()
		{
			base.Awake();

			// A name is stored only when it differs from the current one and passes
			// LogicHelper.IsValidName; otherwise the validation marker shows and fleet.fleetName
			// keeps its old value. Null text is treated as empty so the compare and check always
			// get a string.
			nameInput.OnTextChanged = (txt) =>
			{
				if (fleet == null) return;

				if (txt == null) txt = String.Empty;

				if (fleet.fleetName == txt) return;

				bool validName = LogicHelper.IsValidName(txt);

				nameValidation.SetActive(!validName);
				if (!validName) return;
				
				fleet.fleetName = txt;
				SetDirty(NodeDirtyFlags.Name);
			};

			Show();
		}

		public override void Show(object obj)
		{
			// Objects that are not fleets return before base.Show, so nothing is shown or changed
			// for them.
			A_CreateFleet thisFleet = obj as A_CreateFleet;
			if (thisFleet == null) return;

			base.Show(obj);

			// Selection is kept only when the same fleet is shown again, as AddShip does with
			// Show(fleet); for a different fleet currentIdx would point into the wrong arrays.
			if (thisFleet != fleet) currentIdx = -1;

			fleet = thisFleet;

			tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(fleet);

			nameValidation.SetActive(false);

			fleetNameTm.text = fleet.fleetName;
			nameInput.text = fleet.fleetName;

			DrawList();
			Repaint();
		}

		/// <summary>
		/// An empty createAtLocation shows no location text and a Plus button to pick one;
		/// otherwise the location name is shown with a Find button.
		/// </summary>
		protected void Repaint()
		{
			if (String.IsNullOrEmpty(fleet.createAtLocation))
			{
				fleetLocationTm.text = string.Empty;
                btnLocation.SetIcon(LogicIcons.EditorMain.Plus);
			}
			else
            {
                fleetLocationTm.text = GetLocationName();
				fleetLocationTm.gameObject.GetComponent<MUI_Title>().Calculate();
                btnLocation.SetIcon(LogicIcons.EditorMain.Find);
            }
			
			fleetNationTm.text = Nations.GetName(fleet.nation);
			// The translation key is "tFleetState" plus the state name with its first letter
			// uppercased, so each eFleetState value needs its own key.
			fleetStateTm.text = Trl.Get("tFleetState" + fleet.state.ToStringFast().UppercaseFirst());	
		}

		protected virtual string GetLocationName()
		{
			// The system key is "S" plus the numeric SystemID, e.g. 3 gives "S3", the reverse of
			// the Substring(1) parse in ChangeLocation.
			return SpaceLocationUtility.GetFullName( "S" + ((ILogicLocalizable)fleet).SystemID , fleet.createAtLocation);
		}

		private void DrawList()
		{
            // The container is emptied first so the rebuilt rows, one per ship, match the current
            // arrays.
            Window.EmptyHolder(scroll.container.transform);
			
			Window.BuildListGrid(
				fleet.ships.Length, 1, 0, 1.25f, Window.GridAlignment.Side,
				scroll.container.transform,
				itemPrefab.transform, 
				itemPrefab,
            	null, (idx, component) => ItemBuilt(idx, component, fleet.ships[idx], fleet.count[idx], fleet.models[idx])
            );
			
			listGroup.Init();
		}

		/// <summary>
		/// Fills one row: the first text is the ship's plane name; the second is the count for
		/// Minor ships, or "M" plus the model preset for big ships (model 2 shows "M2"). The click
		/// parameter is set to idx so a click reports its row. It is static so LE_LI_FleetAddShip
		/// builds its rows the same way.
		/// </summary>
		public static void ItemBuilt(int idx, Component component, eShip ship, int count, int model)
		{
		    var wItem = (WindowItem)component;

            var tm1 = wItem.textMeshes[0];
            tm1.text = ShipsManager.GetPrefab(ship, true).GetComponent<PlaneBody>().GetPlaneName();
            tm1.GetComponent<MUI_Title>().Calculate();

            var tm2 = wItem.textMeshes[1];
            if (ShipsManager.GetGroup(ship) == ShipsManager.Group.Minor)
			{
			    tm2.text = count.ToString();
			}
			else
			{
                tm2.text = $"M{model}";
			}

            wItem.gameObject.GetComponent<MUI_click_CallFunction_Int>().param = idx;
		}

		internal void NextState()
		{
			// State cycles from hidden up to known and wraps back to hidden; PrevState wraps the
			// other way.
			if (fleet.state >= eFleetState.known) fleet.state = eFleetState.hidden;
			else fleet.state++;
			
			
			Repaint();
			SetDirty();
		}

		internal void PrevState()
		{
			if (fleet.state <= eFleetState.hidden) fleet.state = eFleetState.known;
			else fleet.state--;
						
			Repaint();
			SetDirty();
		}

		internal void PickFaction()
		{
			// The inspector hides while the nation list is open; closing the list brings it back
			// through Show, and selecting a nation stores it and then shows the inspector.
			Hide();
			
			var window = Find<LE_LI_LogicList>();
			window.Show(typeof(LogicNationName), "tChooseNation");
			window.onClose = Show;
			window.onSelect = (_id) =>
            {
                var item = LogicEditorManager.GetItem<LogicNationName>(_id);
                fleet.nation = item.nation;
                Show();
                Repaint();
                SetDirty();

            };


        }

		/// <summary>
		/// Runs as the drawer's delete and removes the row only if the given ship still matches the
		/// selected row, copying the arrays around currentIdx. E.g. with 4 rows and currentIdx 1,
		/// old rows 0, 2 and 3 become 0, 1 and 2. Afterwards nothing is selected.
		/// </summary>
		private void RemoveCurrent(eShip model)
		{
			if (fleet.ships[currentIdx] != model) return;
			
			var prevShips = fleet.ships;
			var prevCount = fleet.count;
			var prevModels = fleet.models;
			
			fleet.ships = new eShip [prevShips.Length - 1];
			fleet.count = new int [prevCount.Length - 1];
			fleet.models = new int [prevModels.Length - 1];
			
			for(int i = 0; i < currentIdx; i++)				
			{
				fleet.ships[i] = prevShips[i];
				fleet.count[i] = prevCount[i];
				fleet.models[i] = prevModels[i];
			}
			
			for(int i = currentIdx + 1 ; i < prevShips.Length; i++)				
			{
				fleet.ships[i - 1] = prevShips[i];
				fleet.count[i - 1] = prevCount[i];
				fleet.models[i - 1] = prevModels[i];
			}

			DrawList();
			currentIdx = -1;
			Repaint();
			SetDirty();
		}

		private void SetCount(int count)
		{
			// Only Minor ships have a count; big ships keep count 1 and use a model preset
			// instead.
			if (currentIdx == -1 || IsBigShip()) return;
			
			// Clamped to 1..100, e.g. 150 is stored as 100; the row's label is updated in place,
			// without rebuilding the list.
			fleet.count[currentIdx] = Math.clamp(count, 1, 100);
            scroll.container.transform.GetChild(currentIdx).GetComponent<WindowItem>().textMeshes[1].text = fleet.count[currentIdx].ToString();
			SetDirty();
		}

		/// <summary>
		/// Refuses a new big ship, with a dialogue, once the fleet and its add-ship actions already
		/// hold 12; Minor ships pass this check.
		/// </summary>
		public bool CanAddShip(eShip ship, int cnt)
		{
			if (IsBigShip(ship) && CountBigShips() >= 12)
			{
				Dialogue.Show(Trl.GetFormat("tEditorMaxBigShipsInFleetInfoFormat", 12.ToString()));
				return false;
			}

			return true;
		}
		
		public void AddShip(eShip ship)
		{
			// All three arrays grow together to stay parallel; the new row starts with count 1 and
			// model 0.
			Array.Resize(ref fleet.ships, fleet.ships.Length + 1);
			Array.Resize(ref fleet.count, fleet.count.Length + 1);
			Array.Resize(ref fleet.models, fleet.models.Length + 1);
		 
			fleet.ships[fleet.ships.Length - 1] = ship;
			fleet.count[fleet.count.Length - 1] = 1;
			fleet.models[fleet.models.Length - 1] = 0;

			DrawList();
			
			// The new row becomes the selection so later count or preset edits from the drawer
			// apply to it.
			currentIdx = fleet.ships.Length - 1;
			Show(fleet);
			SetDirty();
		}

		private void SetPreset(int id)
		{
			// Only big rows hold a model preset.
			if (!IsBigShip()) return;
			
			fleet.models[currentIdx] = id;
            scroll.container.transform.GetChild(currentIdx).GetComponent<WindowItem>().textMeshes[1].text = $"M{id}";
			SetDirty();
		}

		/// <summary>
		/// ShowAdd wires the drawer first, then canSelect, onSelect and onDelete are replaced so
		/// picks overwrite or delete row idx; the count, preset and close callbacks from ShowAdd
		/// stay.
		/// </summary>
		internal void ChangeShip(int idx)
		{
			currentIdx = idx;
			
			ShowAdd();

			drawer.canSelect = CanSetShip;
			drawer.onSelect = SetShip;
			drawer.onDelete = RemoveCurrent;

			if (IsBigShip()) drawer.SetPresetID(fleet.models[currentIdx]);
			else drawer.SetCount(fleet.count[currentIdx]);
			
			drawer.SetCurrentShip(fleet.ships[currentIdx]);
		}

		private bool CanSetShip(eShip ship, int cnt)
		{
			// Swapping one big ship for another leaves the total unchanged, so the cap is checked
			// only when a Minor row would become big.
			if (IsBigShip(ship) && !IsBigShip(fleet.ships[currentIdx]) && CountBigShips() >= 12)
			{
				Dialogue.Show(Trl.GetFormat("tEditorMaxBigShipsInFleetInfoFormat", 12.ToString()));
				return false;
			}

			return true;
		}

		private void SetShip(eShip ship)
		{
			fleet.ships[currentIdx] = ship;
			// A row that becomes a big ship has its count reset to 1; a Minor row keeps its old
			// count.
			if (ShipsManager.GetGroup(ship) != ShipsManager.Group.Minor) fleet.count[currentIdx] = 1;
			
			Show();
			DrawList();
			Repaint();
			SetDirty();
		}

		/// <summary>
		/// Switches to the level view for the location chooser. A fleet holding a depot or outpost
		/// gets FilterFleetLocation, which rules out wormholes, and FilterSingleSpaceItem, both
		/// with the same error text.
		/// </summary>
		public virtual void ChangeLocation()
		{
			Hide();
			LevelEditorManager.SwitchUI(LevelEditorManager.UI.Level);
			var window = LevelEditorInspector.Find<LevelEditorLocationChooser>();

			if (fleet.HasShip(eShip.depot) || fleet.HasShip(eShip.outpost))
			{
				window.Show(fleet, FilterFleetLocation, LevelEditorLocationChooser.FilterSingleSpaceItem, 
					Trl.Get("tPickErrStationOnlyOne"),
					Trl.Get("tPickErrStationOnlyOne"));
			}
			else
			{
				window.Show(fleet);
			}
			
			window.onLocationChoosen = (id) =>
            {
                ((ILogicLocalizable)fleet).SystemID = int.Parse(Player.currentStarSystemID.Substring( 1 ));
				fleet.createAtLocation = id;
                LevelEditorManager.SwitchUI( LevelEditorManager.UI.Logic );
				Show(obj: fleet);
            };
		}

		private bool FilterFleetLocation(SpaceLocation loc)
		{
			// Fleets without a depot or outpost may use any location.
			if (!fleet.HasShip(eShip.outpost) && !fleet.HasShip(eShip.depot)) return true;

			return !loc.IsWormhole;
		}

		private bool IsBigShip()
		{
			if (currentIdx == -1) return false;
			
			return IsBigShip(fleet.ships[currentIdx]);
		}

		private static bool IsBigShip(eShip ship)
		{
			return ShipsManager.GetGroup(ship) != ShipsManager.Group.Minor;
		}

		private int CountBigShips()
		{
			return CountBigShips(fleet);
		}

		/// <summary>
		/// Adds up the count of each big row in the fleet and in every A_FleetAddShip node whose
		/// fleetID matches, so the cap also covers ships that actions add later. A null fleet gives
		/// 0. E.g. 2 big rows of count 1 in the fleet plus an action adding 3 more gives 5.
		/// </summary>
		public static int CountBigShips(A_CreateFleet fleet)
		{
			int bigCount = 0;

			if (fleet == null) return bigCount;
			
			for (int i = 0; i < fleet.ships.Length; i++)
			{
				if (IsBigShip(fleet.ships[i])) bigCount += fleet.count[i];
			}

			foreach (var logicEditorNode in LogicEditorManager.GetNodes())
			{
				if (logicEditorNode.LogicRef is A_FleetAddShip action && action.fleetID == fleet.fleetID)
				{
					for (int i = 0; i < action.ships.Length; i++)
					{
						if (IsBigShip(action.ships[i])) bigCount += action.count[i];
					}
				}
			}

			return bigCount;
		}

		/// <summary>
		/// Opens the drawer in add mode with count 1 and no filter; closing it brings the inspector
		/// back through Show.
		/// </summary>
		internal void ShowAdd()
		{
			Hide();
			
			drawer.Show();
			drawer.canSelect = CanAddShip;
			drawer.onSelect = AddShip;
			drawer.onPresetChanged = SetPreset;
			drawer.onCountChanged = SetCount;
			drawer.onClose = Show;
			drawer.SetFilter(null);
			drawer.SetCount(1);
		}
	}
}
