/*
 * Copies the TextMesh colour into the renderer material's _Color at start.
 */
using UnityEngine;

public class MUI_setup_FontColor : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		TextMesh tm = gameObject.GetComponent<TextMesh>();
		if (tm)
		{
			GetComponent<Renderer>().material.SetColor("_Color", tm.color);
		}
	}
}
