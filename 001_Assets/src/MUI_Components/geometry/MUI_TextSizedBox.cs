/*
 * Scales and centres this object as a box around a text renderer's world bounds, keeping its own
 * depth; the first Recalculate makes its renderer visible.
 */
using UnityEngine;

public class MUI_TextSizedBox : MonoBehaviour
{
	private bool firstInit = true;

	[SerializeField]
	private TextMesh textMesh;
	[SerializeField]
	private Renderer textRend;

	[SerializeField]
	private Renderer thisRend;

	private const float padding = 0.5f;

	public void Recalculate()
	{
		var bounds = textRend.bounds;
		var size = bounds.size;

		size.x += padding;
		size.y += padding;

		var pos = bounds.center;
		pos.z = transform.position.z;
		transform.position = pos;

		// Without a parent, localScale equals world size and so matches the world bounds;
		// re-parenting keeps that world scale.
		var parent = transform.parent;
		transform.parent = null;

		transform.localScale = size;
		transform.parent = parent;

		if (firstInit)
		{
			thisRend.enabled = true;
			firstInit = false;
		}
	}
}
