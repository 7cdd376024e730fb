/*
 * Edits a fleet-has-ship condition whose data is a fleet id and an eShip, read with GetData and
 * written back as a pair with SetData. Each pick reads the current pair first so the other value
 * is kept, and eShip.num marks that no ship has been chosen.
 */
using UnityEngine;
using UI;

namespace LevelEditor
{
	internal class LE_LI_FleetHasShip : LogicEditorInspector
	{
		[SerializeField] private TextMesh tmFleet;
		[SerializeField] private TextMesh tmShip;
		[SerializeField] private TextMesh tmTitle;
		
		[SerializeField] private LogicEditorValidationInfo validateFrom;
		[SerializeField] private Button btnFleet;
		[SerializeField] private Button btnShip;

		[SerializeField] private LevelEditorFleetShipDrawer drawer;

		private LogicCondition condition;
		
		/// <summary>
		/// Takes the condition directly and returns this window.
		/// </summary>
		public Window Show(LogicCondition condition)
		{
			base.Show();

			this.condition = condition;
            tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(condition);
			Repaint();

			return this;
		}

		private void Repaint()
		{
			condition.GetData<string, eShip>(out var fleetId, out var ship, false);
			// No A_CreateFleet with this id shows the choose prompt and hides the validation info.
			var fleet = LogicEditorManager.GetItem(typeof(A_CreateFleet), fleetId);
			if (fleet != null)
			{
				tmFleet.text = fleet.Name;
				validateFrom.Set(fleet);
				btnFleet.SetIcon(LogicIcons.EditorMain.Find);
			}
			else
			{
				tmFleet.text = Trl.Get("tChooseFleet");
				validateFrom.gameObject.SetActive(false);
				btnFleet.SetIcon(LogicIcons.EditorMain.Plus);
			}

			if (ship == eShip.num)
			{
				tmShip.text = Trl.Get("tChooseShip");
				btnShip.SetIcon(LogicIcons.EditorMain.Plus);
			}
			else
			{
				tmShip.text = ShipsManager.GetShipName(ship);
				btnShip.SetIcon(LogicIcons.EditorMain.Find);
			}
		}

		internal void ChooseFleet()
		{
			Hide();
			
			var window = LevelEditorInspector.Find<LE_LI_LogicList>();
			window.Show(typeof(A_CreateFleet), Trl.Get("tChooseFleet"));
			window.onClose = Show;
			window.onSelect = SelectFleet;
		}

		internal void ChooseShip()
		{
			Hide();
			
			drawer.Show();
			drawer.onClose = Show;
			drawer.onSelect = SelectShip;
			
			condition.GetData<string, eShip>(out var id, out var ship, false);
			// The drawer preselects a ship only when one is already set.
			if (ship != eShip.num) drawer.SetCurrentShip(ship);
		}

		private void SelectFleet(string id)
		{
			condition.GetData<string, eShip>(out string fleetId, out eShip ship, false);
			condition.SetData(id, ship);
			
			Repaint();
			SetDirty();
		}

		private void SelectShip(eShip id)
		{
			condition.GetData<string, eShip>(out string fleetId, out eShip ship, false);
			condition.SetData(fleetId, id);
			
			Repaint();
			SetDirty();
		}
	}
}
