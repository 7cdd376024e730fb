using UnityEngine;

/*
Keeps a frame (background) as high as the line-broken text of this TextMesh, plus a margin.
Called by MUI_setup_LineBreak after it broke the lines.
*/
public class MUI_setup_LineBreak_Adjuster : MonoBehaviour {
	public Transform frame;
	public float margin = 0.5f;

	public void ContentsChanged() {
		Renderer r = GetComponent<Renderer>();
		if (frame == null || r == null)
			return;

		float parentScaleY = 1;
		for (Transform parent = frame.parent; parent; parent = parent.parent)
			parentScaleY *= parent.localScale.y;

		Vector3 s = frame.localScale;
		s.y = r.bounds.size.y / parentScaleY + margin;
		frame.localScale = s;

		frame.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
	}
}
