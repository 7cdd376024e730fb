/*
 * Adds sine-wave bobbing to the local position and constant-rate rotation in degrees per second.
 * Each effect runs only when one of its speeds is nonzero.
 */
using UnityEngine;

public class TransformAnimation : MonoBehaviour
{
	public float positionSpeedX;
	public float positionSpeedY;
	public float positionSpeedZ;
	public float positionDeltaX;
	public float positionDeltaY;
	public float positionDeltaZ;

	public float rotationSpeedX;
	public float rotationSpeedY;
	public float rotationSpeedZ;
	
	private float deltaTimeSum;
	private Vector3 prevOffset;
	
	public void Update()
	{
		// The accumulated time is the sine phase, so each speed acts as radians per second.
		deltaTimeSum += Time.deltaTime;
		
		if (positionSpeedX != 0 || positionSpeedY != 0 || positionSpeedZ != 0)
		{
			Vector3 offset = Vector3.zero;
			offset.x = Mathf.Sin(deltaTimeSum * positionSpeedX) * positionDeltaX;
			offset.y = Mathf.Sin(deltaTimeSum * positionSpeedY) * positionDeltaY;
			offset.z = Mathf.Sin(deltaTimeSum * positionSpeedZ) * positionDeltaZ;
			
			// Only the change since last frame is applied, which keeps other movement of the
			// object. For example, an offset going 0.3 to 0.5 moves it by 0.2.
			transform.localPosition += offset - prevOffset;
			prevOffset = offset;
		}

		if (rotationSpeedX != 0 || rotationSpeedY != 0 || rotationSpeedZ != 0)
		{
			transform.Rotate(rotationSpeedX * Time.deltaTime, rotationSpeedY * Time.deltaTime, rotationSpeedZ * Time.deltaTime);
		}
	}
}
