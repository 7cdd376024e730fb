/*
 * Applies limit to the sibling MUI_MultilineInputText. When tmLimit is set, it refreshes that mesh
 * on each text change, either through translation key tTextCharactersLeft or as a count such as
 * 12/140.
 */
using UnityEngine;

public class MUI_InputLimitText : MonoBehaviour {

	[SerializeField]
	private TextMesh		tmLimit;
	[SerializeField]
	private int				limit=-1;
	[SerializeField]
	private bool			shortText=false;

	private MUI_MultilineInputText input;

	void Awake() {
		input = GetComponent<MUI_MultilineInputText>();
		if (tmLimit != null)
			input.textChanged += TextChanged;
		input.LimitCharacters = limit;
	}

	private void TextChanged(string text) {
		if (shortText) {
			tmLimit.text = Trl.GetFormat("tTextCharactersLeft", text.Length.ToString(), limit.ToString());

		} else {
			tmLimit.text = string.Format("{0}/{1}", text.Length, limit);
		}
	}

}
