/*
 * Activates each non-null entry of objects after waiting delayLoops frames from Start and then
 * delaySec seconds; a value of zero or less skips that wait.
 */
using System.Collections;
using UnityEngine;

public class DelayedActivateObject : MonoBehaviour
{
    public GameObject[] objects;
    public int delayLoops;
    public float delaySec;


    void Start()
    {
        StartCoroutine( ActivateObjectsYielded() );
    }

    IEnumerator ActivateObjectsYielded()
    {
        if (delayLoops > 0)
        {
            for (int i = 0; i < delayLoops; i++)
                yield return null;
        }

        if (delaySec > 0)
            yield return new WaitForSeconds( delaySec );

        // activate
        if (objects != null)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i] != null)
                    objects[i].SetActive( true );
            }
        }
    }
}
