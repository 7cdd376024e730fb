/*
 * Clicking opens a dialogue with the text, unless one already shows.
 */
using UnityEngine;

public class MUI_ShowDialogue : MonoBehaviour
{
	public string text;

	void Click()
	{
		if (Dialogue.IsVisible())
			return;

		Dialogue.Show(text, null);
	}
}
