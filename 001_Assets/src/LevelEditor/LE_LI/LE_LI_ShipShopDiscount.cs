/*
 * Edits a ship-shop price action: which dockable unit the price applies to, and a price percent.
 * Repaint shows the discount as 100 minus pricePercent. It also enables the subtract buttons only
 * while pricePercent is below 100 and the add buttons only while it is above 1. Add moves the
 * discount up by lowering the percent, clamped to 1–100.
 */
using Unity.Mathematics;
using UI;
using UnityEngine;

namespace LevelEditor
{
	internal class LE_LI_ShipShopDiscount : LogicEditorInspector<A_Shop_ShipPrice>
	{
		[SerializeField] private TextMesh tmName;
		[SerializeField] private TextMesh tmCount;
		[SerializeField] private LE_LI_FilteredLogicList list;
		[SerializeField] private Button[] btnSubs;
		[SerializeField] private Button[] btnAdds;

		public override void Show(object obj)
		{
			// The typed base stores the object as action before the list is built and repainted.
			base.Show(obj);

			BuildList();
			Repaint();
		}

		private void Repaint()
		{
			list.Show();
			// pricePercent 75 is shown as "25%".
			tmCount.text = (100 - action.pricePercent) + "%";

			var id = LogicEditorManager.GetItem(action.fleetID);
			if (id != null) {
				tmName.text = id.Name;
				list.SetActiveItem(id);
			} else {
				tmName.text = Trl.Get("tChooseFleet");
			}

			for (int i = 0; i < btnSubs.Length; i++) {
				btnSubs[i].Toggle(action.pricePercent < 100);
			}

			for (int i = 0; i < btnAdds.Length; i++) {
				btnAdds[i].Toggle(action.pricePercent > 1);
			}
		}

		private void BuildList()
		{
			list.Show(
				string.Empty,
				LE_LI_FilteredLogicList.DefaultSpaceUnits,
				null,
				FilterItem,
				System.StringComparer.CurrentCultureIgnoreCase
			);

			list.onSelect = id =>
			{
				// The selected id is stored through Identifying, and Repaint reads it back via
				// action.fleetID.
				action.Identifying = id;
				SetDirty();
				Repaint();
			};
		}

		private bool FilterItem(ILogicIdentifiable id) => (id as ILogicDockable)?.IsDockable ?? false;

		public void Add(int count)
		{
			// A bigger discount means a lower percent; for example, 75 with Add(10) gives 65,
			// shown as 35%. The clamp keeps the value between 1 and 100.
			action.pricePercent = math.clamp(action.pricePercent - count, 1, 100);
			Repaint();
			SetDirty();
		}
	}
}
