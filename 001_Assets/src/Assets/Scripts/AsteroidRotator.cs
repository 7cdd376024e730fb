/*
 * Spins an asteroid at a constant random rate of up to 10 degrees per second about each axis.
 */
using UnityEngine;

public class AsteroidRotator : MonoBehaviour 
{
	Vector3 rot;

	// Use this for initialization
	void Start () 
	{
		rot = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * 10;

		// A kinematic Rigidbody without gravity lets the transform drive the motion while physics
		// treats the collider as moving.
		Rigidbody rb = gameObject.AddComponent<Rigidbody>();
		rb.isKinematic = true;
		rb.useGravity = false;
	}
	
	void Update () 
	{
	
		transform.Rotate(rot * Time.deltaTime);
	}
}
