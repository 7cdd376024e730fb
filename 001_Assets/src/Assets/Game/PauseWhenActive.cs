/*
 * Pauses game time while enabled and restores scale 1 when disabled.
 */
using UnityEngine;

public class PauseWhenActive : MonoBehaviour 
{
	public void OnEnable()
	{
		PauseManager.SetTimeScale(0);
	}

	public void OnDisable()
	{
		PauseManager.SetTimeScale(1);
	}
}
