/*
 * Holds a dialog's text meshes, buttons and picture behind private handlers that are reachable by
 * name through SendMessage. SetText0 to SetText3 route to fixed slots. Out-of-range indices are
 * ignored, and each text change asks its mesh to re-break lines with BreakNow.
 */
using UnityEngine;

public class MUI_DialogWindow : MonoBehaviour {
	
	public TextMesh[] textMesh;
	public GameObject[] button;
	public GameObject picture;
	
	void Start () {
	}
	
	private void SetText0(string text) {
		SetText(0, text);
	}
	
	private void SetText1(string text) {
		SetText(1, text);
	}
	
	private void SetText2(string text) {
		SetText(2, text);
	}
	
	private void SetText3(string text) {
		SetText(3, text);
	}
	
	private void SetText(int index, string text) {
		if (index >= 0 && index < textMesh.Length) {
			textMesh[index].text = text;
			textMesh[index].gameObject.SendMessage("BreakNow", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void ShowButton(int index) {
		if (index >= 0 && index < button.Length) {
			button[index].SetActive(true);
		}
	}
	
	private void HideButton(int index) {
		if (index >= 0 && index < button.Length) {
			button[index].SetActive(false);
		}
	}

	private void SetPictureMaterial(Material mat) {
		if (picture) {
			picture.GetComponent<Renderer>().material = mat;
		}
	}
}
