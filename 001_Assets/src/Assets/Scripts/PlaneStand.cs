/*
 * In base only, at Start this raises the object by y and sets its X tilt to angle.
 */
using UnityEngine;

public class PlaneStand : MonoBehaviour
{
	public float y = 1.84f;
	public float angle;

	public void Start()
	{
		if (!Player.IsInBase())
			return;
		Vector3 p = transform.position;
		p.y += y;
		transform.position = p;

		Vector3 a = transform.localEulerAngles;
		a.x = angle;
		transform.localEulerAngles = a;
	}
}
