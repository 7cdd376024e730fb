/*
 * Drives a ship's wake particles from the parent Ship's speed. Start waits one frame, registers
 * Destroyed as the hull's destroy callback, mirrors the right-side emitters into left-side clones,
 * then launches Idle. Idle rewrites every emitter's rate and start rotation each frame. Destroyed
 * detaches the object, stops emission and lets live particles fade before removal.
 */
using UnityEngine;
using System.Collections;

public class Killwater : MonoBehaviour
{
    public ParticleSystem  bowRight;
    public ParticleSystem  bowLeft;
	public ParticleSystem  center;
	public ParticleSystem  right;
    public ParticleSystem  rightEnd;
    /// <summary>
    /// Left-side emitters are not set in the Inspector; Start creates them as mirrored clones of
    /// right and rightEnd, so each exists exactly when its right counterpart does.
    /// </summary>
    ParticleSystem  left;
    ParticleSystem  leftEnd;
    /// <summary>
    /// Emission per unit of speed for the side and center emitters; the bow emitters ignore it and
    /// use a fixed factor of 2.
    /// </summary>
    public float rate = 0.1f;
	Ship ship;
	Hull hull;

    public IEnumerator Start()
    {
        yield return null;
		
		hull = Hull.Get(transform);
		hull.SetDestroyCallback( Destroyed );

        ship = transform.parent.GetComponent<Ship>();

        Vector3 p = Vector3.zero;
        GameObject clone = null;

        if (ship == null)
        {
            Destroy(gameObject);
        }
        else
        {
            if (right != null)
            {
                // The clone is parented here and flipped across local x, e.g. localPosition.x 1.5
                // becomes -1.5; negating the start speed makes its particles travel the mirrored
                // way.
                clone = Instantiate(right.gameObject, right.transform.position, right.transform.rotation);
                clone.transform.parent = transform;
                p = clone.transform.localPosition;
                p.x *= -1;
                clone.transform.localPosition = p;
                left = clone.GetComponent<ParticleSystem>();
                ParticleSystem.MainModule m = left.main;
                m.startSpeedMultiplier *= -1; 
            }

            if (rightEnd != null)
            {
                clone = Instantiate(rightEnd.gameObject, rightEnd.transform.position, rightEnd.transform.rotation);
                clone.transform.parent = transform;
                p = clone.transform.localPosition;
                p.x *= -1;
                clone.transform.localPosition = p;
                leftEnd = clone.GetComponent<ParticleSystem>();
                ParticleSystem.MainModule m = leftEnd.main;
                m.startSpeedMultiplier *= -1;
            }

            StartCoroutine(Idle());
        }
    }

    public IEnumerator Idle()
    {
        while (true)
        {
			float spd;
            if ( ship != null )
                spd = ship.GetSpeed();
            else
                spd = 0;
				
			float speed;
			// Speeds under 0.4 count as zero, switching the wake off; e.g. spd 5 with rate 0.1
			// gives 0.5 particles per second on the sides and 10 on the bow.
			if ( spd < 0.4f )
				speed = 0f;
			else
				speed = spd;

            // Yaw is converted from degrees to radians (90 becomes about 1.571) for startRotation;
            // the left copies add PI to face the opposite way.
            float eulerY = Mathf.PI * 2 / 360 * transform.eulerAngles.y;
            if (right != null)
            {
                ParticleSystem.MainModule m = right.main;
                m.startRotation = eulerY;
                m = left.main;
                m.startRotation = eulerY + Mathf.PI;
                ParticleSystem.EmissionModule e = right.emission;
                e.rateOverTime = speed * rate;
                e = left.emission;
                e.rateOverTime = speed * rate;
            }
            if (rightEnd != null)
            {
                ParticleSystem.MainModule m = rightEnd.main;
                m.startRotation = eulerY;
                m = leftEnd.main;
                m.startRotation = eulerY + Mathf.PI;
                ParticleSystem.EmissionModule e = rightEnd.emission;
                e.rateOverTime = speed * rate;
                e = leftEnd.emission;
                e.rateOverTime = speed * rate;
            }
			
			ParticleSystem.EmissionModule em = center.emission;
			em.rateOverTime = speed * rate;
			
			em = bowRight.emission;
			em.rateOverTime = speed * 2;
			
			em = bowLeft.emission;
			em.rateOverTime = speed * 2;

            yield return null;
        }
    }
	
	public void Destroyed()
	{
		// Emission is zeroed rather than the object destroyed at once, so particles already alive
		// keep fading during the 25-second delay; Idle, now seeing a null ship, keeps rates at
		// zero.
		transform.parent = null;
		ship = null;
		hull = null;
		
        if (right != null)
        {
            ParticleSystem.EmissionModule e = right.emission;
            e.rateOverTime = 0;
            e = left.emission;
            e.rateOverTime = 0;
        }
        if (rightEnd != null)
        {
            ParticleSystem.EmissionModule e = rightEnd.emission;
            e.rateOverTime = 0;
            e = leftEnd.emission;
            e.rateOverTime = 0;
        }
		
		ParticleSystem.EmissionModule em;
		em = center.emission;
		em.rateOverTime = 0;
		
		em = bowRight.emission;
		em.rateOverTime = 0;
		
		em = bowLeft.emission;
		em.rateOverTime = 0;
		
		Destroy( gameObject, 25f );
	}
}
