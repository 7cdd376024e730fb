/*
 * Formats the first captured TextMesh text with param through Trl.GetFormat; since that source is
 * kept, changing param and calling Translate again reformats from it.
 */
using UnityEngine;

public class TranslateFormat : MonoBehaviour {
	
	string oryginalText = "";
	
	public string param = "";
	
	public void Start()
	{
		Translate();
	}
	
	public void Translate()
	{		
		TextMesh tm;
		
		tm = GetComponent<TextMesh>();
		
		if (tm == null)
			return;

		if (oryginalText == "")
			oryginalText = tm.text;
		
		tm.text = Trl.GetFormat(oryginalText, param);
		
		gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		
	}
	
	public void TranslateFromStart()
	{
		TextMesh tm = GetComponent<TextMesh>();
		oryginalText = tm.text;
		Translate();
	}
}
