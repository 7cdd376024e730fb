/*
 * Draws a map route from a start marker to a destination marker, visible only while the
 * destination object is active. Update rebuilds the route when the destination first becomes
 * active or has moved more than 0.001. Rebuild hands three points to the MapPath component on the
 * same object.
 */
using UnityEngine;

public class PlayerMapPath : MonoBehaviour {
	public Transform start;
	public Transform destination;
	
	Transform[] points;
	Renderer _renderer;
	Vector3 oldDestination;
	
	private void OnEnable() {
		_renderer = GetComponent<Renderer>();
		_renderer.enabled = false;
		destination.gameObject.SetActive(false);
		oldDestination = destination.transform.position;
		
		int c = 0;
		foreach (Transform x in transform) {
			c++;
		}
		points = new Transform[c];
		c = 0;
		foreach (Transform x in transform) {
			points[c++] = x;
		}
	}
	
	void Update () {
		if (_renderer.enabled && !destination.gameObject.activeSelf) {
			return;
		}
		
		// While the renderer is hidden and the destination is active, Rebuild runs every frame, so
		// a destination that is too close keeps being rechecked.
		if (!_renderer.enabled && destination.gameObject.activeSelf) {
			Rebuild();
			return;
		}
		
		if (_renderer.enabled && destination.gameObject.activeSelf) {
			if ((oldDestination - destination.transform.localPosition).magnitude > 0.001f) {
				oldDestination = destination.transform.localPosition;
				Rebuild();
			}
		}
	}
	
	void Rebuild() {
		var delta = start.localPosition - destination.localPosition;
		if (delta.magnitude < 0.1) {
			_renderer.enabled = false;
			return;
		} else {
			GetComponent<Renderer>().enabled = true;
			destination.gameObject.SetActive(true);
		}
		
		var count = 3;
		var _points = new Vector3[count];
		
		_points[0] = start.localPosition;
		_points[count - 1] = destination.localPosition;
		
		for (var i = 1; i < count - 1; i++) {
			// This is linear interpolation between the two ends. With count 3 only i = 1 runs,
			// giving the midpoint (start + destination) / 2.
			_points[i] = (_points[0] * (count - 1 - i) + _points[count - 1] * (i)) / (count - 1);
		}
		
		var temp = delta.x;
		delta.x = delta.y;
		delta.y = -temp;
		
		GetComponent<MapPath>().BuildPath(_points);
	}
}
