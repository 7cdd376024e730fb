/*
 * Does the same distance-based swap as L_O_D, but with fixed thresholds and children found by name
 * in Awake. SetCloseLOD forces the near state until the next check.
 */
using UnityEngine;
using System.Collections;

public class L_O_D_Fighter : MonoBehaviour
{
    public static float mul = 1;
    /// <summary>
    /// 250000 is 500 squared and 4000000 is 2000 squared, so detail switches at 500 units and
    /// everything hides at 2000.
    /// </summary>
    private static readonly float distLODSqr = 250000f;
    private static readonly float distHideAllSqr = 4000000f;
    public GameObject hiRes;
    public GameObject lowRes;

    public void Awake()
    {
        // Only direct children are scanned. If two children share a name, the last one found wins.
        foreach (Transform child in transform)
        {
            if (child.gameObject.name == "_HiRes")
            {
                hiRes = child.gameObject;
            }
            if (child.gameObject.name == "_LowRes")
            {
                lowRes = child.gameObject;
            }
        }

        if (hiRes == null)
        {
            Debug.LogError("Missiong hi res lod in object " + gameObject.name);
        }
        if (lowRes == null)
        {
            Debug.Log("Missiong low res lod in object " + gameObject.name);
        }
        StartCoroutine(Idle());
    }

    public IEnumerator Idle()
    {
        yield return new WaitForSeconds(Random.Range(0f, 0.3f));
        while (true)
        {
            float d;
            if (PlaneCamera.t != null)
                d = (PlaneCamera.t.position - transform.position).sqrMagnitude;
            else
                d = transform.position.sqrMagnitude / mul;
            // Without a low-res child, the hi-res object stays visible out to the hide distance
            // instead of switching at 500 units.
            if (lowRes == null)
            {
                if (hiRes != null)
                    hiRes.SetActive(d < distHideAllSqr);
            }
            else
            {
                if (hiRes != null)
                    hiRes.SetActive(d < distLODSqr);
                if (lowRes != null)
                    lowRes.SetActive(d > distLODSqr && d < distHideAllSqr);
            }

            yield return new WaitForSeconds(0.32f);
        }
    }


    /// <summary>
    /// Shows hi-res at once, whatever the distance. The next Idle pass, at most 0.32 seconds later,
    /// applies the distance rule again.
    /// </summary>
    public void SetCloseLOD()
    {
        if (hiRes != null)
            hiRes.SetActive(true);
        if (lowRes != null)
            lowRes.SetActive(false);
    }
}
