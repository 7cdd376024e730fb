/*
 * Edits the stock of every ware in a shop and the station that hosts it. On Show, a list that does
 * not hold eWare.num entries is filled out. Every ware from oxygen up is added at amount 0 if
 * missing, and the list is sorted by ware when some wares were already there. Then the shop name
 * is refreshed and one scroll row is built per entry. Each row's two buttons carry the row index
 * to Add or Sub. These change that entry's amount within 0–999 and update the row in place. They
 * find the row by child index, so rows must stay in list order. The station is chosen from a list
 * of dockable units.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UI;
using UnityEngine;

namespace LevelEditor
{
	internal class LE_LI_ShopWare : LogicEditorInspector
	{
		[SerializeField] private TextMesh shopNameTm;
		[SerializeField] private TextMesh tmTitle;
		[SerializeField] private Button btnChooseLoc;
		[SerializeField] private MUI_ClippedScroll scroll;
		[SerializeField] private WindowItem prefab;

		ShopAddGroupWare action;

		protected override System.Type InspectingType => typeof(ShopAddGroupWare);

		public override void Show(object obj)
		{
			base.Show();

			action = (ShopAddGroupWare)obj;

			tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(action);

			// A full list has exactly eWare.num entries, so this check skips setup once every ware
			// is present.
			if (action.items.Count != (int)eWare.num)
				SetupWares();

			UpdateShopName();
			BuildWareList();
		}

		private struct WareComparer : IComparer<A_Shop_AddWare>
		{
			public int Compare(A_Shop_AddWare x, A_Shop_AddWare y)
			{
				// Sorts in ascending ware order so that list positions follow the enum after
				// missing wares are appended.
				if (x.ware > y.ware)
					return 1;
				return -1;
			}
		}

		private void SetupWares()
		{
			bool fixWares = false;
			// Starting at eWare.oxygen and stopping before eWare.num covers every ware value from
			// oxygen up.
			for (eWare ware = eWare.oxygen; ware < eWare.num; ware++) {
				bool contain = false;
				for (int i = 0; i < action.items.Count; i++) {
					if (action.items[i].ware == ware) {
						contain = true;
						// This flag is set only when some ware already existed; with an empty
						// list, the wares are appended in enum order anyway.
						fixWares = true;
						break;
					}
				}
				if (!contain) {
					action.items.Add(new A_Shop_AddWare() {
						ware = ware,
						amount = 0
					});
				}
			}

			if (fixWares) {
				action.items.Sort(
					new WareComparer()
				);
			}
		}

		private void BuildWareList()
		{
			// Existing rows are cleared first so rebuilding does not stack duplicate rows.
			Window.EmptyHolder(scroll.container.transform, 0);

			Window.BuildListGrid(action.items.Count, 1, 00f, 1.5f, Window.GridAlignment.Side,
				scroll, prefab.transform, prefab,
				null, ItemBuilt);
		}

		private void ItemBuilt(int idx, UnityEngine.Component c)
		{
			WindowItem item = (WindowItem)c;

			eWare ware = action.items[idx].ware;
			item.textMeshes[0].text = Ware.GetWareName(ware);
			item.textMeshes[1].text = action.items[idx].amount.ToString();
			item.meshFilters[0].sharedMesh = IconAtlas.GetMesh(ware);

			// nav
			item.objects[0].GetComponent<MUI_click_CallFunction_Int>().param = idx;
			item.objects[1].GetComponent<MUI_click_CallFunction_Int>().param = idx;

			UpdateNav(item, idx);
		}

		void UpdateShopName()
		{
			// An empty shopID shows a prompt and a plus icon; otherwise the name comes from the
			// manager and a find icon is shown.
			if (string.IsNullOrEmpty(action.shopID)) {
				shopNameTm.text = Trl.Get("tSelectListitem");
				btnChooseLoc.SetIcon(LogicIcons.EditorMain.Plus);
			} else {
				shopNameTm.text = LogicEditorManager.GetItem(action).Name;
				btnChooseLoc.SetIcon(LogicIcons.EditorMain.Find);
			}
		}

		private void UpdateNav(WindowItem item, int idx)
		{
			// Only the first (subtract) button is toggled; it is disabled at amount 0.
			item.objects[0].GetComponent<Button>().Toggle(action.items[idx].amount > 0);
		}

		private void SetCount(int idx, int count)
		{
			action.items[idx].amount = count;

			// update view
			var item = Get(idx);
			item.textMeshes[1].text = count.ToString();

			UpdateNav(item, idx);
			SetDirty();
		}

		internal void SelectStation()
		{
			Hide();

			var list = Find<LE_LI_LogicList>();
			list.Show(
				typeof(ILogicDockable),
				"tChooseStation",
				id => (id as ILogicDockable).IsDockable,
				StringComparer.CurrentCultureIgnoreCase
			);

			// Closing without a choice reopens this inspector with its current action.
			list.onClose = Show;
			list.onSelect = id =>
			{
				action.shopID = id;
				UpdateShopName();
				Show();
				SetDirty();
			};
		}

		internal void Add(int idx)
		{
			// Stock is capped at 999; for example, 999 stays 999.
			SetCount(idx, Math.Min(999, action.items[idx].amount + 1));
		}

		internal void Sub(int idx)
		{
			// Stock never goes below 0.
			SetCount(idx, Math.Max(0, action.items[idx].amount - 1));
		}

		private WindowItem Get(int idx)
		{
			// This relies on child order in the scroll container matching item indices, which
			// BuildWareList sets up.
			return scroll.container.transform.GetChild(idx).GetComponent<WindowItem>();
		}

	}
}
