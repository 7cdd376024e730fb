/*
 * Wobbles the object's local z rotation along a sine wave: after initDelay it shakes for shakeTime
 * seconds, rests for stopTime, and repeats until maxTime seconds have passed since the start, or
 * forever when maxTime is 0.
 */
using UnityEngine;

public class ShakeIcon : MonoBehaviour
{
	public float initDelay = 3;
	public float shakeTime = 2;
	public float stopTime = 3;
	public float shakeSpeed = 30;
	public float shakeAngle = 6;
	public float maxTime = 60;

	float shakingTime;
	float stopedTime;
	float rotate;
	float timeSum;

	void Awake()
	{
		stopedTime = initDelay;
	}

	void Update()
	{
		timeSum += Time.deltaTime;

		if (stopedTime > 0)
		{
			stopedTime -= Time.deltaTime;
			if (stopedTime <= 0)
			{
				// Past maxTime, stopedTime stays at or below zero, so no new shake begins, though
				// a running shake still finishes.
				if (maxTime == 0 || timeSum < maxTime)
				{
					stopedTime = 0;
					shakingTime = shakeTime;
				}
			}
		}
		if (shakingTime > 0)
		{
			shakingTime -= Time.deltaTime;

			Vector3 v = gameObject.transform.localEulerAngles;
			v.z = shakeAngle * Mathf.Sin(rotate * shakeSpeed);
			rotate += Time.deltaTime;

			if (shakingTime <= 0)
			{
				shakingTime = 0;
				stopedTime = stopTime;
				v.z = 0;
			}

			gameObject.transform.localEulerAngles = v;
		}
	}
}
