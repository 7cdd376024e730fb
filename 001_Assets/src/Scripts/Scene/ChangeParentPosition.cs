/*
 * After an optional delay, moves parentObject to this object's position, then destroys this
 * object. Without a parentObject, this transform's parent is moved instead, so a parent must exist
 * in that case.
 */
using UnityEngine;
using System.Collections;

public class ChangeParentPosition : MonoBehaviour
{
    public GameObject parentObject;
    public float delay;

    public void Start()
    {
        StartCoroutine(StartYielded());
    }

    private IEnumerator StartYielded()
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
		
		if (parentObject != null)
        	parentObject.transform.position = transform.position;
		else
			transform.parent.position = transform.position;

        Destroy(gameObject);
    }
}
