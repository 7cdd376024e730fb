/*
 * While a joystick is attached and the parent ControllerSelectionWindow has this object selected,
 * feeds the controller's UI camera vector to each listed scroller every frame. The offset is
 * negated and scaled by unscaled delta time times 10, so input 1 over a 0.016 s frame scrolls by
 * -0.16.
 */
using Rewired;
using UnityEngine;

public class MUI_PadScroller : MonoBehaviour {
	public MUI_ClippedScroll[] scrollers;
	
	protected ControllerSelectionWindow		parent;

   	private void Start() {
		parent = gameObject.GetComponentInParent<ControllerSelectionWindow>();
	}

	private void Update() {
		if (ControllerInput.HaveAttachedJoystick() && parent != null && parent.GetSelectedObject() == gameObject && scrollers != null && scrollers.Length > 0) {
			var scrollVector = ControllerInput.GetUIBaseCameraVector();

			if (scrollVector == Vector2.zero) {
				return;
			}
			var swap = new Vector2();
			swap.x = - scrollVector.x * Time.unscaledDeltaTime * 10.0f;
			swap.y = - scrollVector.y * Time.unscaledDeltaTime * 10.0f;

			for(int i=0;i<scrollers.Length;i++) {
				if (scrollers[i] != null) {
					scrollers[i].ScrollOffset(swap.x, swap.y);
				}
			}
		}
	}
}
