/*
 * Help overlay placed in front of the camera. It draws a frame over each listed collider and shows
 * one translated description box at a time. A default descriptor, if set, takes slot 0 and the
 * clickable items shift to slots 1 and up. The default view shows whenever no item is selected.
 * currentIdx holds the shown slot, with -1 meaning none.
 */
using System;
using UnityEngine;

public class WindowHelper : MonoBehaviour
{
	[Serializable]
	public class Descriptor
	{
		public Collider target;
		public string desc;
	}

	[SerializeField] private Descriptor[] clickableItems = new Descriptor[0];
	[SerializeField] private Descriptor defaultDescriptor;
	[SerializeField] private Transform container;
	private WindowHelperFrame[] frames;
	private WindowHelperBox[] descriptions;
	private Transform frameHolder;

	private bool hasDefault;
	private int currentIdx = -1;
	private int startIdx;
	/// <summary>
	/// With a default, slot 0 does not count as a selection, so only slots above 0 are active.
	/// </summary>
	private bool IsAnyActive
	{
		get
		{
			if (!hasDefault) return (currentIdx != -1);
			return (currentIdx > 0);
		}
	}

	private void Awake()
	{
		// Position
		transform.position = MUI_Input.GetCamera().transform.position + new Vector3(0, 0, 0.25f);

		// Create holder
		frameHolder = new GameObject("Holder").transform;
		frameHolder.parent = transform;
		frameHolder.localPosition = new Vector3(0, 0, 0.01f);
		frameHolder.localScale = Vector3.one;
		frameHolder.localRotation = Quaternion.identity;

		// Initiate frames & boxes
		container.gameObject.SetActive(true);
		Vector3 pos = container.localPosition;
		pos.z = -0.01f;
		container.localPosition = pos;
		Init();

		// Add collider to hide everything behind
		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.size = new Vector3(30, 30, 0);
		collider.center = new Vector3(0, 0, 0.05f);
	}
	private void Init()
	{
		int len = clickableItems.Length;
		// A default counts as present when it has either a target or a text. Three items plus a
		// default give arrays of 4, with the items in slots 1–3.
		if (defaultDescriptor.target != null || !string.IsNullOrEmpty(defaultDescriptor.desc))
		{
			hasDefault = true;
			len++;
			startIdx = 1;
		}
		descriptions = new WindowHelperBox[len];
		frames = new WindowHelperFrame[len];

		for (int i = startIdx; i < len; ++i)
		{
			WindowHelperFrame frame = WindowHelperFactory.CreateFrame(frameHolder, clickableItems[i - startIdx].target);
			frame.SetIndex(gameObject, i);
			frames[i] = frame;

			descriptions[i] = WindowHelperFactory.CreateDescription(container, Trl.Get(clickableItems[i - startIdx].desc));
			descriptions[i].Toggle(false);
		}
		
		// Slot 0 can hold a description without a frame, or a frame without a description.
		// ToggleView checks both for null.
		if (!string.IsNullOrEmpty(defaultDescriptor.desc))
		{
			descriptions[0] = WindowHelperFactory.CreateDescription(container, Trl.Get(defaultDescriptor.desc));
			descriptions[0].Toggle(false);
		}

		if (defaultDescriptor.target != null)
		{
			frames[0] = WindowHelperFactory.CreateFrame(frameHolder, defaultDescriptor.target);
			frames[0].SetIndex(gameObject, 0);
			frames[0].Toggle(true);
		}
	}
	private void ToggleView(int idx, bool toggle)
	{
		if (idx == -1)
		{
			// With nothing selected, the call is redirected to the default slot. Without a
			// default, it does nothing.
			if (hasDefault) { idx = 0; }
			else return;
		}

		if (descriptions[idx] != null) descriptions[idx].Toggle(toggle);
		if (frames[idx] != null)
		{
			frames[idx].Toggle(toggle);
			frames[idx].ToggleIcon(!toggle);
		}

		// Showing an item hides the default view, and hiding an item brings the default view back.
		if (hasDefault && idx > 0) ToggleView(0, !toggle);

		currentIdx = idx;
	}

	/// <summary>
	/// Dims every frame, closes the previous view, then opens the chosen slot.
	/// </summary>
	internal void Select(int idx)
	{
		ToggleFrames(false);
		if (currentIdx != -1) ToggleView(currentIdx, false);
		ToggleView(idx, true);
	}
	internal void Click()
	{
		HideCurrent();
	}

	/// <summary>
	/// A click with an item open returns to the frame overview. A click with nothing but the
	/// default open hides the whole overlay.
	/// </summary>
	internal void HideCurrent()
	{
		if (IsAnyActive)
		{
			ToggleView(currentIdx, false);
			ToggleFrames(true);
		}
		else
		{
			Hide();
		}
		currentIdx = -1;
	}

	private void ToggleFrames(bool toggle)
	{
		for (int i = 0; i < frames.Length; ++i)
		{
			if (frames[i] == null)
				continue;

			frames[i].Toggle(toggle);
		}
	}


	public void Show()
	{
		gameObject.SetActive(true);
		for (int i = startIdx; i < frames.Length; ++i)
		{
			if (frames[i] == null)
				continue;

			// Each item frame is visible only while its target object is active in the hierarchy.
			frames[i].gameObject.SetActive(clickableItems[i - startIdx].target.gameObject.activeInHierarchy);
		}
		if (hasDefault) ToggleView(0, true);
	}
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
