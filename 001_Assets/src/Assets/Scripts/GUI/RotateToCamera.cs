/*
 * Each frame, turns the object so its forward points away from the camera.
 */
using UnityEngine;

internal class RotateToCamera : MonoBehaviour
{
	private void Update()
	{
		base.transform.rotation = Quaternion.LookRotation((base.transform.position - PlaneCamera.t.position).normalized);
	}
}
