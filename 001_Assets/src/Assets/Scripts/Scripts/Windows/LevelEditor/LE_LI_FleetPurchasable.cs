/*
 * Edits an A_FleetPurchasable action: a target fleet picked from a filtered list and a price
 * changed through Add. Repaint looks the fleet up by fleetID, highlights it in the list and
 * switches the subtract buttons by whether the price is above 0.
 */
using UnityEngine;
using UI;

using math = Unity.Mathematics.math;

namespace LevelEditor
{
	internal class LE_LI_FleetPurchasable : LogicEditorInspector
	{
		[SerializeField] private TextMesh tmTitle;
		[SerializeField] private TextMesh tmName;
		[SerializeField] private TextMesh tmCount;

		[SerializeField] private LE_LI_FilteredLogicList list;

		[SerializeField] private Button[] btnSubs;
		[SerializeField] private Button[] btnAdds;
		
		private A_FleetPurchasable action;

		protected override System.Type InspectingType => typeof(A_FleetPurchasable);

		public override void Show(object obj)
		{
			base.Show();
			
			action = (A_FleetPurchasable)obj;
			tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(action);
			
			BuildList();

			Repaint();
		}

		private void Repaint()
		{
			var fleet = LogicEditorManager.GetItem(action.fleetID);

			if (fleet != null)
			{
				tmName.text = fleet.Name;
				list.SetActiveItem(fleet);
			}
			else
			{
				tmName.text = Trl.Get("tChooseFleet");
			}

			list.Show();

			tmCount.text = action.price.ToString();
			for (int i = 0; i < btnSubs.Length; i++)
			{
				btnSubs[i].Toggle(action.price > 0);
			}
		}

		private void BuildList()
		{
			// The list uses LE_LI_FilteredLogicList's DefaultSpaceUnits and
			// DefaultFilterStructures with a current-culture, case-insensitive comparer; selecting
			// an item stores its id as fleetID.
			list.Show(string.Empty, LE_LI_FilteredLogicList.DefaultSpaceUnits, null, LE_LI_FilteredLogicList.DefaultFilterStructures, System.StringComparer.CurrentCultureIgnoreCase);
			
			list.onSelect = (_id) =>
			{
				action.fleetID = _id;
				SetDirty();
				Repaint();
			};
		}

		public void Add(int count)
		{
			// The price never goes below 0, e.g. price 5 with count -10 becomes 0.
			action.price = math.max(0, action.price + count);
			Repaint();
			SetDirty();
		}
	}
}
