/*
 * Each LateUpdate casts a ray straight down from 10 units ahead of the player's plane. The shadow
 * is laid on the ground it hits, 1 unit up, turned to the plane's heading plus 180. Its width
 * narrows with bank. It is hidden when there is no plane or no ground within 100.
 */
using UnityEngine;

public class PlaneShadow : MonoBehaviour
{
	float scaleX = 1f;
	Renderer r;

	public void Awake()
	{
		r = gameObject.GetComponent<Renderer>();
	}

    public void Start()
    {
		Vector3 p = transform.localEulerAngles;
		p.x = 90;
		transform.localEulerAngles = p;
		// The starting width is kept as the base for scaling by bank.
		scaleX = transform.localScale.x;
    }

    public void LateUpdate()
    {
		if (PlayerSquadron.GetPlaneBody() == null)
		{
			r.enabled = false;
			return;
		}

		Transform plane = PlayerSquadron.GetPlaneBody().transform;
		Vector3 pFront = plane.position + plane.forward * 10f;
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(pFront, Vector3.down, out hit, 100f, (int)Masks.groundLayerMask))
		{
			transform.position = hit.point;
			transform.LookAt(hit.point + hit.normal);
			transform.position += Vector3.up;
			r.enabled = true;

			Vector3 a = transform.localEulerAngles;
			a.y = plane.localEulerAngles.y + 180f;
			transform.localEulerAngles = a;
			float angle = plane.localEulerAngles.z;
			// Bank maps to 0..1: roll 45 or 315 gives 0.5 and halves the width; 90 gives zero
			// width.
			if (angle > 180)
				angle = 360 - angle;
			angle /= 90;
			Vector3 s = transform.localScale;
			s.x = scaleX * (1f - angle);
			transform.localScale = s;
		}
		else
			r.enabled = false;
    }
}
