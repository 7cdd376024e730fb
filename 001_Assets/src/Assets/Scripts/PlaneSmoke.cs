/*
 * In Awake the smoke registers itself as the parent PlaneBody's smoke; with no parent it destroys
 * itself. Smoke1 and Smoke2 each spawn at most one effect, parented to the plane. Attach moves
 * this object and both effects to a new parent. Detatch lets the effects fade over 2 seconds,
 * HideNow hides them at once; both then destroy this object.
 */
using UnityEngine;

public class PlaneSmoke : MonoBehaviour
{
	public bool bomber;
	FX_Effect fx1;
	FX_Effect fx2;

	public void Awake()
	{
		if (transform.parent == null)
		{
			// smoking objects on the ground should be destroyed
			Destroy(gameObject);
			return;
		}
		PlaneBody body = transform.parent.GetComponent<PlaneBody>();
		if (body != null)
			body.smoke = this;
	}

	public void Smoke1()
	{
		if (fx1 != null)
			return;
		// Half the time the emitter is mirrored across local X.
		if (UnityEngine.Random.Range(0, 2) > 0)
		{
			Vector3 p = transform.localPosition;
			p.x *= -1;
			transform.localPosition = p;
		}
		// frames is 0 or 1, picking smoke_1 or the enum value right after it.
		int frames = UnityEngine.Random.Range(0, 2);
		fx1 = FX_Effect.Get(eFX.smoke_1 + frames, transform.position);
		if (fx1 != null)
		{
			fx1.transform.parent = transform.parent;
			fx1.transform.localRotation = Quaternion.identity;
		}
	}

	public void Smoke2()
	{
		if (fx2 != null)
			return;

		// Mirrors x every time, so the second effect always sits opposite where Smoke1 placed the
		// first.
		Vector3 p = transform.localPosition;
		p.x *= -1;
		transform.localPosition = p;

		eFX type;
		if (bomber)
		{
			type = eFX.smoke_bomber_1 + UnityEngine.Random.Range(0, 2);
		}
		else
			type = eFX.smoke_BlackFire;
		fx2 = FX_Effect.Get(type, transform.position);
		if (fx2 != null)
		{
			fx2.transform.parent = transform.parent;
			fx2.transform.localRotation = Quaternion.identity;
		}
	}

	public void Attach(Transform t)
	{
		transform.parent = t;
		if (fx1 != null)
			fx1.transform.parent = t;
		if (fx2 != null)
			fx2.transform.parent = t;
	}

	public void Detatch()
	{
		transform.parent = null;

		// The effects hang off the plane, not this object, so each is detached and timed out on
		// its own.
		if (fx1 != null)
		{
			fx1.Detach();
			fx1.HideAfterSeconds(2);
		}
		
		if (fx2 != null)
		{
			fx2.Detach();
			fx2.HideAfterSeconds(2);
		}

		Destroy(gameObject);
	}

	public void HideNow()
	{
		transform.parent = null;
		
		if (fx1 != null)
		{
			fx1.Detach();
			fx1.Hide();
		}
		
		if (fx2 != null)
		{
			fx2.Detach();
			fx2.Hide();
		}
		
		Destroy(gameObject);
	}
}
