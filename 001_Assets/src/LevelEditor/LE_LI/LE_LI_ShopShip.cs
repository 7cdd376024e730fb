/*
 * Edits the ships a shop sells, each with an amount, using the shared group-ship inspector and
 * premium ships allowed. Selecting or adding a ship opens the drawer's count panel and routes
 * count changes to SetCount. SetCount writes to items[currentIdx], so currentIdx must point at the
 * entry being edited. New entries start at amount 1, and amounts are never set below 1.
 */
using Unity.Mathematics;

namespace LevelEditor
{
	internal class LE_LI_ShopShip : LE_LI_GroupShip<ShopAddGroupShip>
	{
		protected override bool HidePremiumShips { get { return false; } }

		protected override void ItemBuilt(int idx, UnityEngine.Component c)
		{
			WindowItem item = (WindowItem)c;

			var isi = action.items[idx];

			ePlayerShip ship = isi.ship;
			item.textMeshes[0].text = ShipsManager.GetShipName((eShip)ship);
			// The second text mesh shows how many of this ship the shop stocks.
			item.textMeshes[1].text = isi.amount.ToString();

			base.ItemBuilt(idx, c);
		}

		protected override void Select(int idx)
		{
			base.Select(idx);

			var isi = action.items[idx];
			drawer.SetCurrentShip((eShip)isi.ship);
			drawer.SetCount(isi.amount);
			drawer.ShowCountPanel();
			// The callback is set again on each selection so count edits reach SetCount.
			drawer.onCountChanged = SetCount;
		}

		protected override void ShowAdd()
		{
			base.ShowAdd();

			drawer.ShowCountPanel();
			drawer.onCountChanged = SetCount;
		}

		protected override void ChangeShip(eShip id)
		{
			action.items[currentIdx].ship = (ePlayerShip)id;
			base.ChangeShip(id);
		}

		protected override void AddShip(eShip id)
		{
			var isi = new A_Shop_AddShip();
			isi.amount = 1;
			isi.ship = (ePlayerShip)id;
			// currentIdx is set to the count before appending, so it indexes the new entry; for
			// example, with 3 items it becomes 3.
			currentIdx = action.items.Count;
			action.items.Add(isi);

			base.AddShip(id);
		}

		protected override void SetCount(int count)
		{
			// Zero or negative counts are raised to 1.
			count = math.max(1, count);

			action.items[currentIdx].amount = count;

			base.SetCount(count);
		}

		protected override void SelectStationPick(LE_LI_FilteredLogicList list)
		{
			list.Show(
				"tChooseStation",
				LE_LI_FilteredLogicList.DefaultSpaceUnits,
				null,
				id => (id as ILogicDockable)?.IsDockable ?? false,
				System.StringComparer.CurrentCultureIgnoreCase
				);
		}
	}
}
