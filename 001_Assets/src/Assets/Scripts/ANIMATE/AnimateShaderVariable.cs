/*
 * Scrolls the global HologramOffset value 6 per unscaled second, wrapping from above 50 to -50.
 */
using UnityEngine;

public class AnimateShaderVariable : MonoBehaviour
{
	private float offset;

	private void OnEnable()
	{
		offset = 0f;
	}

	private void Update()
	{
		offset += 6f * Time.unscaledDeltaTime;
		Shader.SetGlobalFloat("HologramOffset", offset);
		if (offset > 50f)
		{
			offset = -50f;
		}
	}
}
