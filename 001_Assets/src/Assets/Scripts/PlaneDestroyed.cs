/*
 * When a plane dies, SetupWreck looks for a PlaneDestroyed object among the plane's children and
 * grandchildren and calls Setup on it. Setup unparents the wreck, takes the plane's speed and
 * smoke, and breaks off about half of its own children as PlanePart debris. It then adds a trigger
 * collider and a kinematic rigidbody, and half the time it queues a mid-air explosion. Each Update
 * pitches the wreck toward 70 degrees nose-down, spins its roll and speeds it up slowly. Bum then
 * explodes and destroys it once it drops below y 0 or touches anything not on layer 8 or 9.
 */
using UnityEngine;
using System.Collections;

public class PlaneDestroyed : MonoBehaviour 
{
	public eFX	explGround = eFX.planeGroundExplosion;
	float 		speed;
	float 		pitch;
	float 		heading;
	float 		roll;

	PlaneSmoke  smoke;

	/// <summary>
	/// The first match wins. It returns false when the plane is null or nothing matches within two
	/// levels.
	/// </summary>
	public static bool SetupWreck(PlaneBody plane)
	{
		if (plane == null)
			return false;
		foreach (Transform t0 in plane.transform) 
		{
			if (t0 != null && t0.GetComponent<PlaneDestroyed>() != null) 
			{
				t0.GetComponent<PlaneDestroyed>().Setup(plane);

				return true;
			}

			foreach (Transform t1 in t0) 
			{
				if (t1 != null && t1.GetComponent<PlaneDestroyed>() != null) 
				{
					t1.GetComponent<PlaneDestroyed>().Setup(plane);

					return true;
				}
			}
		}

		return false;
	}

	bool Setup(PlaneBody plane)
	{
		speed = plane.speed;
		smoke = plane.smoke;

		transform.parent = null;

		// localEulerAngles reports 0..360, so 350 becomes -10; without this, a nose-up wreck would
		// fail the pitch < 70 test in Update.
		pitch = transform.localEulerAngles.x;
		if (pitch > 180f)
			pitch -= 360f;
		heading = transform.localEulerAngles.y;
		roll = transform.localEulerAngles.z;

		gameObject.SetActive(true);

		foreach (Transform t in transform) 
		{
			// Range(0, 10) yields 0..9, so five values in ten detach the child.
			if (t != null && UnityEngine.Random.Range(0, 10) < 5) 
			{
				var part = t.gameObject.AddComponent<PlanePart>();
				// Pushes debris away from the centre; a part 2 units to the side gets 6 units per
				// second of extra sideways speed.
				Vector3 col = (t.position - transform.position) * 3f;
				part.Setup(transform.forward * speed * 0.9f + col);

			}
		}
		if (smoke != null)
			smoke.Attach(transform);

		gameObject.layer = 8;
		var coll = gameObject.AddComponent<SphereCollider>();
		coll.isTrigger = true;
		coll.radius = 1f / transform.localScale.x; 

		var rig = gameObject.AddComponent<Rigidbody>();
		rig.isKinematic = true;
		rig.useGravity = false;

		if (UnityEngine.Random.Range(0, 10) < 5)
			StartCoroutine(DelayedExplosion());

		return true;
	}

	public IEnumerator DelayedExplosion()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.6f, 1f));
		var go = FX_Effect.Get(eFX.planeExplosion, transform.position, speed * transform.forward);
		go.transform.rotation = transform.rotation;
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == 9 || other.gameObject.layer == 8)
			return;
		Bum();
	}

	public void Bum()
	{
		// Below a height of 15 the blast is treated as water and dropped to y 0.
		if (transform.position.y < 15f)
		{
			Vector3 p = transform.position;
			p.y = 0f;
			FX_Effect.Get(eFX.waterBigExplosion, p);
		}
		else if (explGround != eFX.nothing)
			FX_Effect.Get(explGround, transform.position);

		if (smoke != null)
			smoke.Detatch();
		Destroy(gameObject);
	}
	
	public void Update() 
	{
		if (pitch < 70f)
			pitch += Time.deltaTime * 15f;
		// Roll spins at 300 degrees per second.
		roll += Time.deltaTime * 15f * 20f;
		transform.localEulerAngles = new Vector3 (pitch, heading, roll);

		speed += 0.2f * Time.deltaTime;
		transform.position += transform.forward * speed * Time.deltaTime;
		if (transform.position.y < 0)
		{
			Bum();
		}
	}
}
