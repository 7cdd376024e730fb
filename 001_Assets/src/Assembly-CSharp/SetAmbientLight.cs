/*
 * Sets the scene's ambient light to this colour each time the component is enabled.
 */
using UnityEngine;

public class SetAmbientLight : MonoBehaviour
{
	public Color color = new Color(1,1,1,1);

	public void OnEnable()
	{
		RenderSettings.ambientLight = color;
	}

}
