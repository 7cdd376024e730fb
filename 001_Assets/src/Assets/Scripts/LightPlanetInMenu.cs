using UnityEngine;

/** Spins the lit planet of the intro screen, speedX turns per second. */
public class LightPlanetInMenu : MonoBehaviour
{
	public float speedX;

	void Update()
	{
		transform.Rotate(0, speedX * 360f * Time.deltaTime, 0);
	}
}
