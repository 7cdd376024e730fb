/*
 * Pushes large ships apart. Each instance registers in a static 32-slot table and, every 0.7 to
 * 1.2 seconds, adds a repulsion force from every other registered ship within their combined
 * distances. It then moves by that force and lets the force decay. Height is held between minH and
 * 300 below PlaneBody.maxH.
 */
using UnityEngine;

public class BigShipKeepDistanse : MonoBehaviour 
{
    static BigShipKeepDistanse[] ts;
	static int max;
	public float time;
	public bool stationary;
	public float distance = 300;
	PlaneBody pb;
    public Vector3 dir; 
    public Vector3 force; 

    static float minH;
    static void Register(BigShipKeepDistanse t)
    {   
        if (ts == null)
            ts = new BigShipKeepDistanse[32];
        for (int i=0;i<32;i++)
            if (ts[i] == null)
            {
                ts[i] = t;
                if (i > max)
                    max = i;
                break;
            }
    }

    void Awake()
    {
        minH = PlaneBody.minH + 200;
		time = Time.time + Random.Range(3.7f, 4.2f);
    }

    public static void StationOrTerrain()
    {
        minH = 200;
    }
    
    void Start()
    {
        if (Player.IsDockedToBase())
        {
            Destroy(this);
            return;
        }
		Register(this);
		pb = GetComponent<PlaneBody>();
		if (pb)
		{
			pb.DisableColissionCheck();
		}
		force = Vector3.zero;

        if (Location.HasTerrain())
        {
            StationOrTerrain();
        }
    }

    void Update()
    {
        if (stationary)
        {
            return;
        }

        if (time > Time.time)
			return;		
		time = Time.time + Random.Range(0.7f, 1.2f);
        for (int i = 0; i <= max; i++)
        {
            BigShipKeepDistanse t = ts[i];
            if (t == null || t == this)
                continue;
            // Ships whose distance is less than a third of this ship's distance do not push it.
            if (t.distance < distance/3) 
                continue;
            Transform q = t.transform;
            dir = transform.position - q.position;
            float d = dir.magnitude;
            if (d > distance+ t.distance)
                continue;
            dir /= d;

            // The push grows as ships close in: two ships at 300 that are 200 apart give 600 / 200
            // = 3 times dir·dt·20.
            force += (distance + t.distance) / d * dir * Time.deltaTime * 20;
			if (pb)
			{
				pb.sii.trottle = 0;
			}
        }
        if (transform.position.y < minH && force.y < 0)
            force.y = +10;
        else if(transform.position.y > PlaneBody.maxH - 300 && force.y > 0)
            force.y = -10;

        transform.position += force * Time.deltaTime;
        force -= force * Time.deltaTime;

        // While the force is still large, the next check runs next frame instead of after the
        // random delay.
        if (force.sqrMagnitude > 1)
            time = 0;
    }
}
