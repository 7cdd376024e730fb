/*
 * Clears a TrailRenderer by zeroing its time for one frame through a coroutine on the given
 * behaviour, then restoring the saved value.
 */
using System.Collections;
using UnityEngine;

public static class TrainRendererExtensions
{
	public static void Reset(this TrailRenderer trail, MonoBehaviour instance)
	{
		instance.StartCoroutine(ResetTrail(trail));
	}

	private static IEnumerator ResetTrail(TrailRenderer trail)
	{
		float trailTime = trail.time;
		trail.time = 0;
		yield return 0;
		trail.time = trailTime;
	}
}
