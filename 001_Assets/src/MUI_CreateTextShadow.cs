/*
 * Gives a TextMesh a drop shadow by cloning its own GameObject as a child a few frames after Start
 * or after TextChanged. The clone loses this and the other listed components, then is offset and
 * recoloured. Once the countdown is spent, Update copies any text change onto the shadow each
 * frame.
 */
using UnityEngine;

public class MUI_CreateTextShadow : MonoBehaviour {
	
	public Color shadowColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
	public Vector3 shadowOffset = new Vector3(0.03f, -0.03f, 0.1f);

	private GameObject shadowObject;
	/// <summary>
	/// Frames left before the shadow is created; -1 means the shadow exists and text is being
	/// synced.
	/// </summary>
	private int createShadowDelay = -1;
	private TextMesh tmThis;
	private TextMesh tmShadow;
	private string lastText = "";

	void Start () {
		createShadowDelay = 3;
	}

	void Update() {
		// Starting from 3, CreateShadow runs on the fourth Update, then the counter reaches -1 and
		// syncing begins.
		if (createShadowDelay >= 0) {
			if (createShadowDelay == 0) {
				CreateShadow();
			}
			createShadowDelay--;
		} else {
			if (tmThis != null && tmShadow != null) {
				if (tmThis.text != tmShadow.text) {
					tmShadow.text = tmThis.text;
					tmShadow.transform.localScale = new Vector3(1, 1, 1);
				}
			}
		}
	}
	
	public void TextChanged() {
		if (shadowObject) {
			Destroy(shadowObject);
			shadowObject = null;
		}
		createShadowDelay = 3;
	}

	private void CreateShadow() {
		GameObject shadow = UnityEngine.Object.Instantiate(gameObject, transform.position, transform.rotation);
		shadow.transform.parent = gameObject.transform;
		shadow.name = "Shadow";
		// Removing this component from the clone stops it from making a shadow of its own.
		Component comp = shadow.GetComponent<MUI_CreateTextShadow>();
		if (comp != null)
			Destroy(comp);
		comp = shadow.GetComponent<MUI_setup_TextScale>();
		if (comp != null)
			Destroy(comp);
		comp = shadow.GetComponent<MUI_setup_TextArea>();
		if (comp != null)
			Destroy(comp);
		comp = shadow.GetComponent<MUI_setup_LineBreak>();
		if (comp != null)
			Destroy(comp);
		comp = shadow.GetComponent<Translate>();
		if (comp != null)
			Destroy(comp);

		shadowObject = shadow;
		tmThis = gameObject.GetComponent<TextMesh>();
		tmShadow = shadow.GetComponent<TextMesh>();
		// Without a TextMesh on the clone, tmShadow stays null and Update never syncs text.
		if (tmShadow == null) {
			return;
		}
		tmShadow.transform.localScale = new Vector3(1, 1, 1);
		tmShadow.transform.localPosition = shadowOffset;
		tmShadow.color = shadowColor;
		lastText = tmThis.text;
	}
}
