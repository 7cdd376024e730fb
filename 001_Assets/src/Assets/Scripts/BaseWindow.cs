/*
 * Each enabled window counts as open in BaseMenu and, when lockCamera is set, holds a BaseCamera
 * lock until it is disabled.
 */
using UnityEngine;

public class BaseWindow : MonoBehaviour 
{
	public bool lockCamera = true;

	public void OnEnable()
	{
		if (lockCamera)
		{
			BaseCamera.IncreaseCameraLock();
		}

		BaseMenu.IncreaseOpenedBaseWindows();
	}

	public void OnDisable()
	{
		if (lockCamera)
		{
			BaseCamera.DecreaseCameraLock();
		}

		BaseMenu.DecreaseOpenedBaseWindows();
	}
}
