/*
 * Translates the text of a TextMesh on the same GameObject through CloudSave_GameInterface. It
 * keeps the untranslated text, so repeated calls translate the original and not the previous
 * result.
 */
using UnityEngine;

public class CloudSave_Translate : MonoBehaviour {

	string oryginalText = "";
	bool translated = false;

	public void Start () {
		TranslateText();
	}

	public bool IsTranslated() { return translated; } 

	public void TranslateText () {
		TextMesh txtMesh = GetComponent<TextMesh>();
		if (txtMesh == null)
		{
			return;
		}
		
		if (oryginalText == "")
		{
			oryginalText = txtMesh.text;		
		}

		// Without an interface the text is left as it is and IsTranslated stays false, so a later
		// call can retry.
		if (CloudSave_GameInterface.instance == null)
		{
			return;
		}

		txtMesh.text = CloudSave_GameInterface.instance.TranslateText(oryginalText);
		this.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);

		translated = true;
	}

	public void TranslateFromStart()
	{
		TextMesh txtMesh = GetComponent<TextMesh>();	
		oryginalText = txtMesh.text;		

		TranslateText();
	}
}
