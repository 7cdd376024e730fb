/*
 * A debris piece flies with the velocity given to Setup and spins at random. Gravity pulls it down
 * and drag slows it sideways. It explodes below y 3 or on touching anything not on layer 8 or 9.
 */
using UnityEngine;

public class PlanePart : MonoBehaviour 
{
	public eFX	explGround = eFX.planeGroundExplosion;
	Vector3		speedV;
	Vector3		rotateV;

	public void Setup(Vector3 sV)
	{
		speedV = sV;
		// Integer Range gives -3..2, so each axis spins at -600 to 400 degrees per second in steps
		// of 200.
		rotateV = new Vector3(UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(-3, 3)) * 200f;
		transform.parent = null;

		gameObject.SetActive(true);

		gameObject.layer = 8;
		var coll = gameObject.AddComponent<SphereCollider>();
		coll.isTrigger = true;
		coll.radius = 1f / transform.localScale.x; 

		var rig = gameObject.AddComponent<Rigidbody>();
		rig.isKinematic = true;
		rig.useGravity = false;
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == 9 || other.gameObject.layer == 8)
			return;
		Bum();
	}

	public void Bum()
	{
		if (transform.position.y < 15f)
		{
			Vector3 p = transform.position;
			p.y = 0f;
			FX_Effect.Get(eFX.waterBigExplosion, p);
		}
		else if (explGround != eFX.nothing)
			FX_Effect.Get(explGround, transform.position);
		Destroy(gameObject);
	}

	public void Update() 
	{
		transform.Rotate(rotateV * Time.deltaTime);

		// Fall speed grows by 50 per second until it passes -50; one last step can overshoot.
		if (speedV.y > -50f)
			speedV.y -= 50f * Time.deltaTime;
		// Horizontal speed shrinks by about 30 percent per second.
		speedV.x -= 0.3f * speedV.x * Time.deltaTime;
		speedV.z -= 0.3f * speedV.z * Time.deltaTime;
		transform.position += speedV * Time.deltaTime;
		if (transform.position.y < 3)
		{
			Bum();
		}
	}
}
