/*
 * Waits a random 1–5 seconds after Start, then hits the object's Hull for 1000000 through
 * HitNoArmor; does nothing without a Hull.
 */
using UnityEngine;
using System.Collections;

public class RandomTimeHullDestroy : MonoBehaviour
{
	Hull hull;
	
	void Start ()
	{
		hull = Hull.Get (transform);
		
		if (hull == null)
			return;
		
		StartCoroutine (Idle ());
	}
	
	IEnumerator Idle ()
	{
		yield return new WaitForSeconds (Random.Range (1f, 5f));
		hull.HitNoArmor (1000000f);
	}
}
