/*
 * Replaces a TextMesh's text with Trl.Get of its first captured text, so repeated calls translate
 * from the source rather than from earlier output, then sends TextChanged to any receiver on the
 * object.
 */
using UnityEngine;

public class Translate : MonoBehaviour {
	
	string oryginalText = "";
	
	public void Start()
	{
		TranslateText();
	}
	
	public void TranslateText()
	{		
		TextMesh tm;
		
		tm = GetComponent<TextMesh>();
		
		if (!tm)
			return;

		if (oryginalText == "")
			oryginalText = tm.text;
		
		tm.text = Trl.Get(oryginalText);
		
		gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		
	}
	
	public void TranslateFromStart()
	{
		TextMesh tm = GetComponent<TextMesh>();
		// Takes the current text as the new source.
		oryginalText = tm.text;
		TranslateText();
	}

	protected void OnPrepareScreenshot()
	{
		TranslateText();
	}

	public void TranslateTextIfNotTranslated()
	{
		if (oryginalText.Length == 0)
		{
			TranslateText();
		}
	}
}
