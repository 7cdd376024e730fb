/*
 * Shows a high-detail or low-detail object, or neither, by its squared distance from
 * PlaneCamera.t, checking every 0.32 seconds. Start logs any missing object, then launches Idle
 * unless the static off is set.
 */
using UnityEngine;
using System.Collections;

public class L_O_D : MonoBehaviour
{
    public static bool off = false;
    public static float mul = 1;
    public GameObject hiRes;
    public GameObject lowRes;
    public float distLOD = 500;
    public float distHideAll = 2000;
    public bool warningOnMissingLOD = true;

    public void Start()
    {
        if (off)
            return;

        if (warningOnMissingLOD)
        {
            if (hiRes == null)
            {
                Debug.LogError("Missiong hi res lod in object " + gameObject.name);
            }
            if (lowRes == null)
            {
                Debug.LogError("Missiong low res lod in object " + gameObject.name);
            }
        }
        StartCoroutine(Idle());
    }
    public IEnumerator Idle()
    {
        // Squares both thresholds in place so they compare with sqrMagnitude. Idle must run only
        // once per instance, or they are squared again.
        distLOD *= distLOD;
        distHideAll *= distHideAll;
        // A random delay spreads the checks of many instances over different frames.
        yield return new WaitForSeconds(Random.Range(0f, 0.3f));
        while (true)
        {
            float d;
            // With no camera, the distance from the world origin is used, divided by mul.
            if (PlaneCamera.t != null)
                d = (PlaneCamera.t.position - transform.position).sqrMagnitude;
            else
                d = transform.position.sqrMagnitude / mul;

            if (hiRes != null)
                hiRes.SetActive(d < distLOD);
            if (lowRes != null)
                lowRes.SetActive(d > distLOD && d < distHideAll);
            yield return new WaitForSeconds(0.32f);
        }
    }
}
