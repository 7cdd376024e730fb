/*
 * Disabling sets the label's text alpha to 0.5 and enabling restores 1, keeping the RGB color.
 */
using UnityEngine;

namespace UI
{
	[AddComponentMenu("MUI/Label")]
	public class UILabel : UIElement {

		public TextMesh textMesh;

		public override void Toggle(bool enable)
		{
			if (enable){
				Color color = textMesh.color;
				color.a = 1;
				textMesh.color = color;
			} else {
				Color color = textMesh.color;
				color.a = 0.5f;
				textMesh.color = color;
			}
		}

	}
}
