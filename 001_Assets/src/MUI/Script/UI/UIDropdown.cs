/*
 * A drop-down menu driven by a TreeView. Build links the tree and creates one holder of item
 * buttons for each node that has children, tagging each button with an "a|b|c" index path. Show
 * opens the root holder and closes any other open dropdown. SelectItem either opens a submenu or
 * takes a leaf as the value, and a static click hook hides the open dropdown when a click lands
 * outside it. The static current ensures only one dropdown is open at a time.
 */
using System;
using UnityEngine;

namespace UI {
	[AddComponentMenu("MUI/Dropdown")]
	public class UIDropdown : UIElement {

		[SerializeField]
		private WindowItem field;
		[SerializeField]
		private WindowItem itemPrefab;

		public ItemSelected OnSelectItem;

		static UIDropdown current;
		readonly TreeView tree = new TreeView();
		/// <summary>
		/// This is the holder currently shown. Non-null means the dropdown is open, which is what
		/// Toggle checks.
		/// </summary>
		TreeViewItem activeItem;
		

		// Change value of field (display)
		public void SetValue(string value) {
			field.textMeshes[0].text = Trl.Get(value);
			field.textMeshes[0].GetComponent<MUI_setup_TextArea>().Calculate();
			DisplayItemIcon(field, null);
		}

		// Change value of field (display)
		// Works only when all items in tree are typed
		public void SetValue(object value) {
			if (value == null) {
				SetValue("");
				return;
			}
			TreeViewItem item = tree.Find(value);

			if (item == null) {
				Debug.LogError("Cannot find item " + value + " in dropdown " + name);
				return;
			}

			SetValue(item.name);
			// An item with only a secondary icon shows that icon directly. Otherwise the icon
			// comes from its top-level ancestor, the child of the unnamed root, so nested entries
			// show their category's icon.
			if (item.icon == null && item.icon2 != null) {
				DisplayItemIcon(field, item.icon2);
				return;
			}
			while (item.parent != null && !string.IsNullOrEmpty(item.parent.name))
				item = item.parent;
			Enum icon = item.icon;
			if (icon == null)
				icon = item.icon2;
			DisplayItemIcon(field, icon);
		}
		
		public void Toggle() {
			if (activeItem != null)
				Hide();
			else
				Show();
		}

		public void Show() {
			if (current != null && current != this)
				current.Hide();
			// Removing before adding keeps a single subscription even if Show runs twice.
			MUI_Input.beforeClick -= TestClick;
			MUI_Input.beforeClick += TestClick;
			current = this;
			SetActiveItem(tree.root);
		}

		public void Hide() {
			MUI_Input.beforeClick -= TestClick;
			current = null;
			SetActiveItem(null);
		}

		public void Build(TreeViewItem[] _items) {
			tree.SetRootItems(_items);

			BuildList(tree.root, "");

			itemPrefab.gameObject.SetActive(false);
		}

		void BuildList(TreeViewItem navItem, string idxParam) {
			if (navItem.holder == null)
				Window.CreateHolder(ref navItem.holder, transform, false);
			else
				Window.EmptyHolder(navItem.holder);

			// The callback runs once per child. It fills in text and icon, writes the index path
			// (for example "1|" plus 0 gives "1|0"), links parent and next the same way
			// TreeView.Rebuild does, and recurses into submenus.
			Window.BuildListGrid(navItem.items.Length, 1, 0, itemPrefab.objects[0].transform.localScale.y, Window.GridAlignment.Side, navItem.holder, itemPrefab.transform, itemPrefab, null,
				delegate(int idx, Component component) {
					WindowItem btn = (WindowItem)component;
					btn.textMeshes[0].text = Trl.Get(navItem.items[idx].name);
					btn.textMeshes[0].GetComponent<MUI_setup_TextArea>().Calculate();
					Enum icon = navItem.items[idx].icon;
					if (icon == null)
						icon = navItem.items[idx].icon2;
					DisplayItemIcon(btn, icon);
					MUI_click_CallFunction_String CF = btn.objects[0].GetComponent<MUI_click_CallFunction_String>();
					CF.param = idxParam + idx;
					navItem.items[idx].parent = navItem;
					if (navItem.items.Length > idx+1)
						navItem.items[idx].next = navItem.items[idx+1];
					if (navItem.items[idx].items != null)
						BuildList(navItem.items[idx], CF.param + "|");
				}
			);
		}

		void DisplayItemIcon(WindowItem item, Enum icon) {
			if (icon != null) {
				item.meshFilters[0].sharedMesh = IconAtlas.GetMesh(icon);
				item.meshFilters[0].gameObject.SetActive(true);
				// The text moves right by half the icon's x scale. Without an icon it returns to
				// the origin.
				item.textMeshes[0].transform.localPosition = new Vector3(item.meshFilters[0].transform.localScale.x*0.5f, 0, 0);
			} else {
				item.meshFilters[0].gameObject.SetActive(false);
				item.textMeshes[0].transform.localPosition = Vector3.zero;
			}
		}

		void SetActiveItem(TreeViewItem item) {
			if (activeItem != null)
				activeItem.holder.gameObject.SetActive(false);
			activeItem = item;
			if (item == null)
				return;
			activeItem.holder.gameObject.SetActive(true);
		}

		void SelectItem(string param) {
			// param uses the path format BuildList writes, resolved by TreeView.GetItem. A node
			// with children opens its holder; a leaf becomes the displayed value, closes the menu
			// and fires OnSelectItem.
			TreeViewItem item = tree.GetItem(param);
			if (item.items != null) {
				SetActiveItem(item);
			} else {
				SetValue(item.name);
				Hide();
				if (OnSelectItem != null)
					OnSelectItem(item);
			}
		}
		
		
		// Static
		

		static void TestClick() {
			if (current == null)
				return;
			// A click inside the open dropdown's hierarchy keeps it open.
			if (MUI_Input.IsWithinObject(current.transform))
				return;
			current.Hide();
		}


		// Types

		public delegate void ItemSelected(TreeViewItem item);
	}
}
