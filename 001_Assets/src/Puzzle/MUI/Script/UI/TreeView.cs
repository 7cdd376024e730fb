/*
 * A tree of menu entries linked for walking without recursion. Rebuild sets each child's parent
 * and next-sibling links, which Find uses for a depth-first walk and GetItemDepth uses to count
 * levels. The root is an unnamed item holding the top-level entries, and GetItem resolves an
 * "a|b|c" index path starting from it.
 */
using System;
using UnityEngine;

namespace UI {
	public class TreeView {
		public readonly TreeViewItem root;

		public TreeView() {
			root = new TreeViewItem();
		}

		public TreeView(TreeViewItem[] items) : this() {
			root.items = items;

			Rebuild(root);
		}

		// Find item in tree with selected value
		public TreeViewItem Find(object value) {
			TreeViewItem navItem = root;
			ValueType val = null;
			Type type = null;
			// A Type argument matches items that store that Type or an instance of it. A boxed
			// value type matches by Equals. Any other object matches items of the same runtime
			// type.
			if (value is Type)
				type = (Type)value;
			else if (value is ValueType)
				val = (ValueType)value;
			else
				type = value.GetType();

			do {
				if (navItem.item != null) {
					if (val != null) {
						if (val.Equals(navItem.item))
							return navItem;
					} else if (navItem.item is Type) {
						if (type == (Type)navItem.item)
							return navItem;
					} else if (type == navItem.item.GetType())
						return navItem;
				} else if (navItem.items != null) {
					// Only nodes without an item descend; a node holding an item counts as a leaf.
					navItem = navItem.items[0];
					continue;
				}
				// With no next sibling, the walk climbs until an ancestor has one. Reaching the
				// root, which has no parent, ends the walk.
				if (navItem.next == null) {
					navItem = navItem.parent;
					while (navItem != null && navItem.next == null) navItem = navItem.parent;
					if (navItem != null)
						navItem = navItem.next;
				} else
					navItem = navItem.next;
			} while (navItem != null);

			return null;
		}

		// Find item in tree with selected param (eg. "1|0|3" - 4th element of 1st element of 2nd element)
		public TreeViewItem GetItem(string param) {
			TreeViewItem navItem = root;
			int i = 0;
			do {
				int start = param.IndexOf('|', i);
				if (start == -1)
					start = param.Length;
				// For "1|0|3" the segments 1, 0 and 3 select root.items[1].items[0].items[3]. A
				// segment reached at a node with no items is skipped.
				int target = int.Parse(param.Substring(i, start-i));
				if (navItem.items != null)
					navItem = navItem.items[target];
				i = start + 1;
			} while (i < param.Length);

			return navItem;
		}

		public void Rebuild(TreeViewItem root) {
			TreeViewItem navItem = root;
			for (int i = 0; i < navItem.items.Length; i++) {
				navItem.items[i].parent = navItem;
				if (navItem.items.Length > i+1)
					navItem.items[i].next = navItem.items[i+1];
				if (navItem.items[i].items != null)
					Rebuild(navItem.items[i]);
			}
		}

		public int GetItemDepth(TreeViewItem item) {
			// Starting at -1 makes items directly under the root report depth 0.
			int depth = -1;
			while (item.parent != null) {
				item = item.parent;
				depth++;
			}
			return depth;
		}

		public void SetRootItems(TreeViewItem[] items) {
			root.items = items;
			Rebuild(root);
		}

	}


	public class TreeViewItem {
		public TreeViewItem[] items;
		public TreeViewItem parent;
		public TreeViewItem next;
		public string name;
		public Transform holder;
		public Enum icon;
		public Enum icon2;
		public object item;

		public TreeViewItem() {}
		
		public TreeViewItem(string name, Enum icon, TreeViewItem[] items) {
			this.name = name;
			this.icon = icon;
			this.items = items;
		}

		public TreeViewItem(string name, Enum icon, object item) {
			this.name = name;
			this.icon = icon;
			this.item = item;
		}

		public TreeViewItem(string name, Enum icon, Enum icon2, object item) {
			this.name = name;
			this.icon = icon;
			this.icon2 = icon2;
			this.item = item;
		}
	}
}
