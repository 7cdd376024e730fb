/*
 * Relays each move to the decal list's custom gradient drag handler.
 */
using UnityEngine;

public class CustomColorGradientSelect : MUI_Movable {

	public override void Move () {
		// Moves are ignored while no decal list instance exists.
		if (PaintDecalList.instance != null) {
			PaintDecalList.instance.OnDragCustomizedGradientColor ();
		}
	}

}
