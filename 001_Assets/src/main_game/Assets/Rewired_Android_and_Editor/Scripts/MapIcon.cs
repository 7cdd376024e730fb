/*
 * Destroys its own game object as soon as it wakes.
 */
using UnityEngine;

public class MapIcon : MonoBehaviour {
    	
	public void Awake()
	{
        Destroy(gameObject);
    }

}
