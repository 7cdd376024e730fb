/*
 * Destroys its object on Awake with deleteChancePercent chance; at 50, rolls 50–99 out of 0–99
 * delete.
 */
using UnityEngine;

public class RandomDelete : MonoBehaviour
{
	public int deleteChancePercent = 50;
	
	public void Awake ()
	{
		int p = 100 - deleteChancePercent;
		
		if (Random.Range (0, 100) >= p)
			Destroy (gameObject);
	}	
}
