/*
 * Holds the parts of one language button that LanguageSelWindow fills in.
 */
using UnityEngine;

public class LanguageSelButton : MonoBehaviour
{
	public Renderer flag;
	public GameObject click;
	public GameObject selected;
	public TextMesh text;
}
