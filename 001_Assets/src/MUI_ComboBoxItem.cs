/*
 * Holds the references a combo-box row needs: its item text, heading text and check icon.
 */
using UnityEngine;

public class MUI_ComboBoxItem : MonoBehaviour {
	public TextMesh		text;
	public TextMesh		textLabel;
	public GameObject	checkIcon;
}
