/*
 * Sets the global shader float _buttonAlpha to 0.8 each time this object is enabled.
 */
using UnityEngine;

public class UI_Transparency : MonoBehaviour
{
	private void OnEnable()
	{
		Shader.SetGlobalFloat("_buttonAlpha", 0.8f);
	}
}
