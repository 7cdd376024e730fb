/*
 * Implements a drop-down list on a 3D mesh. Click toggles the items panel, swaps the button
 * material, rebuilds row objects from listItemPrefab, and closes every other open MUI_ComboBox in
 * the scene. Items live in parallel lists: text, a not-selectable flag, and per-item
 * multi-selection flags. Either the single selectedIndex or the multi-selection flags decide which
 * check icons render. OnClickItem receives a row index, updates the selection, may close the list,
 * then forwards the index to functionToCall on objectToCall through SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;

public class MUI_ComboBox : MonoBehaviour {

	private List<string> items = new List<string>();
	/// <summary>
	/// Parallel to items, so it must grow and shrink with it. True marks a heading row: it shows in
	/// textLabel, ignores clicks and is excluded from controller selection.
	/// </summary>
	private List<bool> notSelectableLabel = new List<bool>();

	public GameObject objectToCall;
	public string functionToCall;
	public Material materialOff;
	public TextMesh selectedText;
	public GameObject itemsList;
	public GameObject listBkg;
	public GameObject listItemPrefab;
	public GameObject listItemPrefabNext;

	/// <summary>
	/// Taken from the renderer in Start and used as the closed-state material; materialOff is the
	/// open-state one.
	/// </summary>
	private Material materialOn;
	private Renderer r;
	private bool isOpen;

	private int selectedIndex =-1;
	private bool multiSelection;
	private List<bool> itemsMultiSelected = new List<bool>();
	private bool closeMultiSelectionAfterSelect;
	/// <summary>
	/// AddItem and ClearItems set this flag. Nothing in this class sets it back to false, so every
	/// opening of the list runs RebuildList.
	/// </summary>
	private bool listChanged=true;


	private List<GameObject> itemsObjects = new List<GameObject>();

	/// <summary>
	/// Background y scale captured in Awake, treated as the size for one row; RebuildList grows the
	/// background from this value.
	/// </summary>
	private float bkgSizeOrg;

	private void Awake() {
		r = GetComponent<Renderer>();
		// The templates stay inactive so that only the instantiated copies are visible.
		listItemPrefab.SetActive(false);
		listItemPrefabNext.SetActive(false);
		itemsList.SetActive(false);
		bkgSizeOrg = listBkg.transform.localScale.y;
	}

	private void OnEnable() {
		// materialOn is null until Start runs, so the first OnEnable, which comes before Start,
		// skips the swap.
		if (materialOn) {
			ChangeMaterial();
		}
	}

	private void OnDisable() {
		// Closing through Click keeps isOpen, the material and the panel visibility consistent
		// while the object is disabled.
		Close();
	}

	void Start () {
		materialOn = r.material;
		ChangeMaterial();
	}

	private void ChangeMaterial() {
		if (isOpen) {
			r.material = materialOff;
		} else {
			r.material = materialOn;
		}
	}

	private void Click() {
		isOpen = !isOpen;
		ChangeMaterial();
		itemsList.SetActive(isOpen);
		if (isOpen && listChanged) {
			RebuildList();
		}
		// The enclosing scroll area, if any, is resized after the panel is shown or hidden.
		MUI_Scroll scroll = listItemPrefab.GetComponentInParent<MUI_Scroll>();
		if (scroll != null) {
			scroll.AutoCalculateSize();
		}
		if (isOpen) {
			// When one list opens, any other open combo box closes, so at most one list stays
			// open.
			MUI_ComboBox[] comboBoxes = GameObject.FindObjectsOfType(typeof(MUI_ComboBox)) as MUI_ComboBox[];
			foreach(MUI_ComboBox cb in comboBoxes) {
				if (cb != this && cb.IsOpen()) {
					cb.Close();
				}
			}
		}
	}

	private void OnClickItem(int idx) {
		// Heading rows return early, so they neither change the selection nor trigger the
		// callback.
		if (idx >= 0 && idx < notSelectableLabel.Count && notSelectableLabel[idx]) {
			return;
		}
		if (multiSelection) {
			// In multi mode a click flips that row's flag; the list stays open unless
			// closeMultiSelectionAfterSelect is set.
			SetSelected(idx, !IsSelectedItem(idx));
			if (isOpen && closeMultiSelectionAfterSelect) {
				Click();
			}
		} else {
			SetSelected(idx);
			if (isOpen) {
				Click();
			}
		}
		// The callback runs in both modes and receives the clicked index, not the resulting
		// selection state.
		if (objectToCall != null && functionToCall != null && functionToCall != "") {
			objectToCall.SendMessage(functionToCall, idx);
		}
	}


	private void RebuildList() {
		for(int i=0;i<itemsObjects.Count;i++) {
			Destroy(itemsObjects[i]);
		}
		itemsObjects.Clear();

		// True when itemsList sits above its parent's origin. In that case the rows are laid out
		// so that the last one lands on the template position.
		bool czesc_atrybutow_jest_od_gory = itemsList.transform.localPosition.y > 0;

		// The template is switched on briefly so the clones are created active; it is switched off
		// again after the loop.
		listItemPrefab.SetActive(true);
		Vector3 itemPos = listItemPrefab.transform.position;
		// translateY is the world-space spacing between rows. Its sign follows the template pair:
		// it is negative when the next row sits lower.
		float translateY = listItemPrefabNext.transform.position.y - listItemPrefab.transform.position.y;
		if (czesc_atrybutow_jest_od_gory) {
			// Example: translateY -0.5 with 4 items moves the start up by 1.5. Rows then fall at
			// +1.5, +1, +0.5 and 0, so the last row sits on the template.
			itemPos.y -= Mathf.Max(items.Count-1,0) * translateY;
		}
		for(int i=0;i<items.Count;i++) {
			GameObject item = Object.Instantiate(listItemPrefab, itemPos, listItemPrefab.transform.rotation, listItemPrefab.transform.parent);
			itemsObjects.Add(item);
			itemPos.y += translateY;
			MUI_ComboBoxItem itemScript = item.GetComponent<MUI_ComboBoxItem>();
			// Heading rows show their text in textLabel and hide text; selectable rows do the
			// reverse.
			if (notSelectableLabel[i]) {
				itemScript.text.gameObject.SetActive(false);
				if (itemScript.textLabel != null) {
					itemScript.textLabel.text = items[i];
					itemScript.textLabel.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
				}
			} else {
				itemScript.text.text = items[i];
				itemScript.text.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
				if (itemScript.textLabel != null) {
					itemScript.textLabel.gameObject.SetActive(false);
				}
			}
			// Each check icon is told its row index with MUI_SetParam.
			itemScript.checkIcon.gameObject.SendMessage("MUI_SetParam", i);
			ControllerSelectable cs = itemScript.checkIcon.gameObject.GetComponent<ControllerSelectable>();
			if (cs != null) {
				if (notSelectableLabel[i]) {
					cs.disableSelection = true;
				} else {
					cs.SetEnabledIfRendererDisabled(true);
				}
			}
		}
		listItemPrefab.SetActive(false);

		// The world spacing is converted to background local units. Example: bkgSizeOrg 1, 4
		// items, translateY -0.5, divisor 0.5 gives 1 + 3 * 1 = 4.
		float scaleY = bkgSizeOrg + Mathf.Max(items.Count-1,0) * Mathf.Abs(translateY / (MUI_data.scale * this.gameObject.transform.localScale.y));
		Vector3 scale = listBkg.transform.localScale;
		Vector3 pos = listBkg.transform.localPosition;
		// The background moves by half its growth so that one edge stays put. Growing from 1 to 4
		// moves it down by 1.5, or up when the layout flag is set.
		pos.y -= (scaleY - scale.y) / 2.0f * (czesc_atrybutow_jest_od_gory ? -1 : 1);
		listBkg.transform.localPosition = pos;
		scale.y = scaleY;
		listBkg.transform.localScale = scale;
		listBkg.SendMessage("Calculate");

		UpdateSelectedItem();
	}

	/// <summary>
	/// Only rows built by the last RebuildList are updated. Items added afterwards get their check
	/// icons at the next opening.
	/// </summary>
	private void UpdateSelectedItem() {
		for(int i=0; i<itemsObjects.Count;i++) {
			MUI_ComboBoxItem itemScript = itemsObjects[i].GetComponent<MUI_ComboBoxItem>();
			if (multiSelection) {
				// This guard skips rows whose flag list entry does not exist.
				if (i < itemsMultiSelected.Count) {
					itemScript.checkIcon.GetComponent<Renderer>().enabled = itemsMultiSelected[i];
				}
			} else {
				itemScript.checkIcon.GetComponent<Renderer>().enabled = (selectedIndex == i);
			}
		}
	}

	/// <summary>
	/// Turning multi mode on resets every flag to false. A non-empty label then replaces the header
	/// text. Turning it off only empties the flag list.
	/// </summary>
	public void SetMultiSelection(bool multi, bool closeAfterSelect, string label) {
		multiSelection = multi;
		closeMultiSelectionAfterSelect = closeAfterSelect;
		if (multi) {
			itemsMultiSelected = new List<bool>();
			for(int i=0;i<items.Count;i++) {
				itemsMultiSelected.Add(false);
			}
			if (label.Length > 0) {
				selectedText.text = label;
				selectedText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
			}
		} else {
			itemsMultiSelected = new List<bool>();
		}
		UpdateSelectedItem();
	}

	/// <summary>
	/// Clears all item lists and the selection. Existing row objects stay until the next
	/// RebuildList.
	/// </summary>
	public void ClearItems() {
		items.Clear();
		notSelectableLabel.Clear();
		itemsMultiSelected.Clear();
		selectedIndex = -1;
		listChanged = true;
	}

	/// <summary>
	/// Adds the row through AddItem, then marks the returned index as a heading.
	/// </summary>
	public int AddNotSelectableLabel(string text) {
		int idx = AddItem(text);
		if (idx >= 0 && idx < notSelectableLabel.Count) {
			notSelectableLabel[idx] = true;
		}
		return idx;
	}

	/// <summary>
	/// In single mode, the first item added while nothing is selected becomes the selection.
	/// Returns the new item's index.
	/// </summary>
	public int AddItem(string text) {
		items.Add(text);
		notSelectableLabel.Add(false);
		if (multiSelection) {
			itemsMultiSelected.Add(false);
		} else {
			if (selectedIndex < 0) {
				SetSelected(items.Count-1);
			}
		}
		listChanged = true;
		return items.Count-1;
	}

	/// <summary>
	/// Composite format applied with the item text as {0}. For example, "Mode: {0}" with "Easy"
	/// shows "Mode: Easy"; an empty format shows the raw text.
	/// </summary>
	private string selectedTextFormat="";

	/// <summary>
	/// Single-selection only; an out-of-range index or multi mode logs an error and changes
	/// nothing.
	/// </summary>
	public void SetSelected(int idx) {
		if (idx < 0 || idx >= items.Count) {
			Debug.LogError("Invalid index " + idx);
			return;
		}
		if (multiSelection) {
			Debug.LogError("not supported for multiSelection");
			return;
		}
		selectedIndex = idx;
		if (selectedTextFormat.Length > 0) {
			selectedText.text = string.Format(selectedTextFormat, items[idx]);
		} else {
			selectedText.text = items[idx];
		}
		selectedText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		UpdateSelectedItem();
	}

	/// <summary>
	/// Re-applies the current selection so the new format shows at once.
	/// </summary>
	public void SetSelectedTextFormat(string text) {
		selectedTextFormat = text;
		if (selectedIndex >= 0) {
			SetSelected(selectedIndex);
		}
	}

	/// <summary>
	/// Clears the selection, so no check icon shows, and displays placeholder text instead of an
	/// item.
	/// </summary>
	public void SetNotSelectedText(string text) {
		selectedIndex = -1;
		selectedText.text = text;
		selectedText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		UpdateSelectedItem();
	}

	/// <summary>
	/// Changes only the header text; the selection is left as it is.
	/// </summary>
	public void SetSelectedText(string text) {
		selectedText.text = text;
		selectedText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}

	public int GetSelectedIndex() {
		if (multiSelection) {
			Debug.LogError("not supported for multiSelection");
			return -1;
		}
		return selectedIndex;
	}

	/// <summary>
	/// Multi-selection only; it also rejects indices beyond the flag list, which can be shorter
	/// than items.
	/// </summary>
	public void SetSelected(int idx, bool selected) {
		if (idx < 0 || idx >= items.Count) {
			Debug.LogError("Invalid index " + idx);
			return;
		}
		if (!multiSelection) {
			Debug.LogError("not supported for single selection");
			return;
		}
		if (idx < 0 || idx >= itemsMultiSelected.Count) {
			Debug.LogError("Invalid index " + idx + " for itemsMultiSelected");
			return;
		}
		itemsMultiSelected[idx] = selected;
		UpdateSelectedItem();
	}

	/// <summary>
	/// Works in both modes: multi mode reads the flag list, single mode compares with
	/// selectedIndex.
	/// </summary>
	public bool IsSelectedItem(int idx) {
		if (idx < 0 || idx >= items.Count) {
			Debug.LogError("Invalid index " + idx);
			return false;
		}
		if (multiSelection) {
			if (idx < 0 || idx >= itemsMultiSelected.Count) {
				Debug.LogError("Invalid index " + idx + " for itemsMultiSelected");
				return false;
			}
			return (itemsMultiSelected[idx]);
		} else {
			return (idx == selectedIndex);
		}
	}

	public int GetItemsCount() {
		return items.Count;
	}

	public bool IsOpen() {
		return isOpen;
	}

	/// <summary>
	/// Closes through Click so the material, panel and scroll size update together.
	/// </summary>
	public void Close() {
		if (isOpen) {
			Click();
		}
	}

}
