/*
 * Destroys its GameObject time seconds after Start.
 */
using UnityEngine;

public class DeleteTimed : MonoBehaviour {
	
	public float time = 1f;
	
	public void Start () {
		Destroy(gameObject, time);
	}
}
