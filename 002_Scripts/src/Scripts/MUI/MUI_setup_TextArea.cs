using UnityEngine;

/*
Text area of a TextMesh: W x H (in the parent's units). The text is shrunk (characterSize) until it fits the area;
input fields disable this component and use W and H as the size of their text field.
*/
[RequireComponent(typeof(TextMesh))]
public class MUI_setup_TextArea : MonoBehaviour {
	public float W = 5;
	public float H = 1;

	private TextMesh textMesh;
	private float baseCharacterSize;

	void Awake() {
		Init();
	}

	void Start() {
		Calculate();
	}

	void Init() {
		if (textMesh != null)
			return;
		textMesh = GetComponent<TextMesh>();
		if (textMesh != null)
			baseCharacterSize = textMesh.characterSize;
	}

	public void TextChanged() {
		if (enabled && GetComponent<MUI_setup_LineBreak>() == null)
			Calculate();
	}

	public void TextChangedAfterLineBreak() {
		Calculate();
	}

	public void Calculate() {
		Init();
		Fit(textMesh, baseCharacterSize, W, H);
	}

	// sets the text's characterSize to baseCharacterSize, made smaller as far as needed to fit w x h
	public static void Fit(TextMesh tm, float baseCharacterSize, float w, float h) {
		if (tm == null)
			return;
		Renderer r = tm.GetComponent<Renderer>();
		tm.characterSize = baseCharacterSize;
		if (r == null)
			return;

		Vector2 scale = Vector2.one;
		for (Transform parent = tm.transform.parent; parent; parent = parent.parent) {
			scale.x *= parent.localScale.x;
			scale.y *= parent.localScale.y;
		}
		Vector3 size = r.bounds.size;
		float factor = 1f;
		if (w > 0 && size.x > w * scale.x)
			factor = w * scale.x / size.x;
		if (h > 0 && size.y > h * scale.y)
			factor = Mathf.Min(factor, h * scale.y / size.y);
		tm.characterSize = baseCharacterSize * factor;
	}
}
