/*
 * Highlight frame over a collider, whose renderer is scaled to the collider's size. SetIndex
 * points its click caller at a target object with an int parameter. Toggle swaps the shared
 * material between the factory's on and off materials and refreshes any enclosing clipped scroll.
 */
using UnityEngine;

public class WindowHelperFrame : MonoBehaviour
{
	[SerializeField] private MUI_setup_SliceCorners slicer;
	[SerializeField] private MUI_click_CallFunction_Int caller;
	[SerializeField] private Renderer renderer;
	[SerializeField] private Collider collider;
	
	public void Fit()
	{
		slicer.Calculate();
	}

	public void SetIndex(GameObject target, int idx)
	{
		caller.objectToCall = target;
		caller.param = idx;
	}
	public void SetSize(Vector3 size)
	{
		renderer.transform.localScale = size;
	}

	public void Toggle(bool toggle)
	{
		if (toggle) renderer.sharedMaterial = WindowHelperFactory.materialOn;
		else renderer.sharedMaterial = WindowHelperFactory.materialOff;

		// A frame inside a clipped scroll makes the scroll recompute after its material changes.
		MUI_ClippedScroll scroll = renderer.gameObject.GetComponentInParent<MUI_ClippedScroll>();
		if (scroll != null)
		{
			scroll.ContentsChanged();
		}
	}
	public void ToggleIcon(bool toggle)
	{
	}
	public void ToggleCollider(bool toggle)
	{
		collider.enabled = toggle;
	}
}
