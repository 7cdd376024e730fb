/*
 * Once the frame after enabling has finished drawing, slides this object sideways so its renderer
 * sits just left or right of the text's renderer, with a gap of margin times MUI_data.scale. If
 * textObject is unset, the parent is used.
 */
using System.Collections;
using UnityEngine;

public class AdjustIconToText : MonoBehaviour
{
	public GameObject textObject;

	public bool toLeft;

	public float margin;

	public void OnEnable()
	{
		StartCoroutine(AdjustToText());
	}

	public IEnumerator AdjustToText()
	{
		yield return new WaitForEndOfFrame();
		GameObject text = textObject;
		if (text == null)
		{
			text = base.gameObject.transform.parent.gameObject;
		}
		if ((bool)base.gameObject.GetComponent<Renderer>() && text != null && (bool)text.GetComponent<Renderer>())
		{
			Vector3 p = base.gameObject.transform.position;
			Bounds textBounds = text.GetComponent<Renderer>().bounds;
			Bounds myBounds = base.gameObject.GetComponent<Renderer>().bounds;
			if (toLeft)
			{
				p.x += textBounds.min.x - myBounds.size.x / 2f - margin * MUI_data.scale - myBounds.center.x;
			}
			else
			{
				// Shifts by the distance from the current centre to the target centre. For
				// example, text max x 10, icon width 2, margin 1 at scale 1 and icon centre 5
				// gives a target of 12, so p.x grows by 7.
				p.x += textBounds.max.x + myBounds.size.x / 2f + margin * MUI_data.scale - myBounds.center.x;
			}
			base.gameObject.transform.position = p;
		}
	}
}
