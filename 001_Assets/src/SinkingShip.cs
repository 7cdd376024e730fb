/*
 * Sinks the object in a coroutine started at Start. Its downward speed grows by 0.1 units per
 * second every second while it slowly rolls, and the object is destroyed once its y is at or below
 * -50.
 */
using UnityEngine;

public class SinkingShip : MonoBehaviour
{
    public void Start()
    {
        StartCoroutine(Sink());
    }
	
    public System.Collections.IEnumerator Sink()
    {
        float sinkSpeed = 0;
        while(transform.position.y > -50)
		{
			sinkSpeed += Time.deltaTime * 0.1f;
		    Vector3 v = transform.position;
		    v.y -= sinkSpeed * Time.deltaTime;
		    transform.position = v;

   			transform.Rotate(Time.deltaTime , 0, Time.deltaTime * 5);	
			yield return null;
		}
        Destroy(this.gameObject);
    }
}
