/*
 * Keeps one RadioItem among its descendants active. Init collects the items and registers itself
 * with each, items report clicks back through ItemClicked, and the group resets the previous item
 * to Normal before marking the new one Active. Items are addressed by their index in the
 * GetComponentsInChildren array, and SetActiveItem, GetItem and the itemChanged callback all share
 * that index.
 */
using UnityEngine;

namespace UI
{
	[AddComponentMenu("MUI/Radio group")]
	public class RadioGroup : UIElement
	{
		[SerializeField]
		private bool selfInit;
		public ItemChanged itemChanged;
		public bool enableActiveSelection = true;

		private RadioItem[] items;
		private RadioItem activeItem;


		//----------------MONOBEHAVIOUR METHODS----------------

		private void Awake(){
			// With selfInit off, the owner must call Init before any index-based call, because
			// items stays null until then.
			if (selfInit)
				Init();
		}

		//----------------PUBLIC MEHODS----------------

		public void Init(){
			items = GetComponentsInChildren<RadioItem>(true);
			for (int i = items.Length-1; i >= 0; i--){
				items[i].RegisterGroup(this);
			}
		}

		private void ChangeActiveItem(RadioItem item, bool fromUI = false){
			if (activeItem != null && activeItem != item)
				activeItem.SetItemState(false);
			activeItem = item;
			// This is a non-short-circuit and. When enableActiveSelection is false, a UI click
			// still records activeItem but leaves it drawn Normal. A programmatic SetActiveItem
			// always draws it Active.
			if (!enableActiveSelection & fromUI)
				return;
			item.SetItemState(true);
		}

		public void RemoveSelection(){
			if (activeItem != null)
				activeItem.SetItemState(false);
			activeItem = null;
		}

		public void ItemClicked(RadioItem item){
			ChangeActiveItem(item, true);
			// callback
			if (itemChanged != null)
				itemChanged(GetActiveItemIndex());
		}

		// Useful for saving state of control before leaving window
		public int GetActiveItemIndex(){
			// Returns -1 when nothing is selected, for example after RemoveSelection.
			for (int i = items.Length-1; i >= 0; i--){
				if (items[i] == activeItem)
					return i;
			}
			return -1;
		}

		public int FindItem(string name) {
			if (items == null)
				return -1;

			for (int i = 0; i < items.Length; i++)
				if (items[i].gameObject.name == name)
					return i;

			return -1;
		}

		public RadioItem GetItem(int idx) {
			if (items == null)
				return null;

			if (idx < 0 || idx >= items.Length)
				return null;

			return items[idx];
		}

		public void SetActiveItem(int idx){
			if (idx < 0 || idx >= items.Length)
				return;
			ChangeActiveItem(items[idx]);
		}

		public void SetActiveItem(TreeViewItem item) {
			if (item.parent == null)
				return;
			TreeViewItem[] items = item.parent.items;
			if (items == null)
				return;
			for (int i = 0; i < items.Length; i++)
				if (items[i] == item) {
					SetActiveItem(i);
					return;
				}
		}

		public void DisableItem(int idx, bool disable){
			if (idx < 0 || idx >= items.Length)
				return;
			items[idx].Toggle(!disable);
		}

		//----------------PUBLIC TYPES----------------

		public delegate void ItemChanged(int idx);

	}

}
