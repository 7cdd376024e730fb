/*
 * Sways each bone along a sine wave whose amplitude grows with the bone index as strength * (i+2),
 * shifted in phase per bone; the x tilt is half the y swing.
 */
using UnityEngine;

public class Windsock : MonoBehaviour {

public float strength = 1f;
public float phase = 0.3f;
public float speed = 0.3f;

public Transform[] bones;

// Use this for initialization
void Start () {

}

void Update () {
	for (var i=0; i<bones.Length; i++)
	{
		var angles = bones[i].localEulerAngles;

		angles.y = strength * (i+2) * Mathf.Sin(Time.time * speed + phase * i);
		angles.x = angles.y/2;

		bones[i].localEulerAngles = angles;
	}
}
}
