/*
 * This component does nothing: its Awake and Start are empty.
 */
using UnityEngine;

public class AppTrackingTransparencyExample : MonoBehaviour {
	
	void Awake () {
	}
	

	void Start () {
		
	}
}
