/*
 * Spins around local z from a random start angle, at 0.9–1.2 times speed, in a random direction.
 */
using UnityEngine;

public class RotateStationRing : MonoBehaviour
{
	public float speed = 5f;

	private void Start()
	{
		base.transform.Rotate(0f, 0f, Random.Range(0, 360));
		speed *= Random.Range(0.9f, 1.2f);
		if (Random.Range(0, 2) < 1)
		{
			speed *= -1f;
		}
	}

	private void Update()
	{
		base.transform.Rotate(0f, 0f, speed * Time.deltaTime);
	}
}
