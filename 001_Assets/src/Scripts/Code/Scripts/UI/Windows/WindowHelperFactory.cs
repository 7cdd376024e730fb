/*
 * Loads the frame and description prefabs and the on/off frame materials from Resources once, in
 * the static constructor. CreateFrame sizes and places a frame over a collider's world bounds.
 * CreateDescription places a text box at the origin of a container.
 */
using UnityEngine;

public static class WindowHelperFactory
{
	private static readonly WindowHelperFrame framePrefab;
	private static readonly WindowHelperBox descPrefab;
	public static readonly Material materialOn;
	public static readonly Material materialOff;

	static WindowHelperFactory()
	{
		framePrefab = Resources.Load<WindowHelperFrame>("WindowHelper/Frame");
		descPrefab = Resources.Load<WindowHelperBox>("WindowHelper/Description");
		materialOn = Resources.Load<Material>("WindowHelper/MaterialEnabled");
		materialOff = Resources.Load<Material>("WindowHelper/MaterialDisabled");
	}

	public static WindowHelperFrame CreateFrame(Transform parent, Collider on)
	{ 
		WindowHelperFrame ret = Object.Instantiate<WindowHelperFrame>(framePrefab);
		// The collider is enabled for the moment its bounds are read, and its earlier enabled
		// state is restored afterwards.
		bool enabledState = on.enabled;
		on.enabled = true;
		ret.SetSize(on.bounds.size);
		ret.transform.parent = parent;
		ret.transform.localScale = Vector3.one;
		ret.transform.position = on.bounds.center;
		on.enabled = enabledState;

		// Zeroes local depth so every frame lies on the holder's plane, whatever the collider's
		// depth.
		Vector3 pos = ret.transform.localPosition;
		pos.z = 0.00f;
		ret.transform.localPosition = pos;
		ret.Fit();

		return ret;
	}
	public static WindowHelperBox CreateDescription(Transform parent, string text)
	{
		WindowHelperBox ret = Object.Instantiate<WindowHelperBox>(descPrefab, parent);
		ret.transform.localPosition = Vector3.zero;
		ret.transform.localScale = Vector3.one;
		ret.SetText(text);

		return ret;
	}
}
