/*
 * Each frame, copies the camera's rotation so the object stays aligned with the view.
 */
using UnityEngine;

internal class RotateWithCamera : MonoBehaviour
{
	private void Update()
	{
		base.transform.rotation = PlaneCamera.t.rotation;
	}
}
