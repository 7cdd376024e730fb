using UnityEngine;

/** The sun flare of the scene; its transform gives the sun direction for planet shading. */
public class SunFlare : MonoBehaviour
{
	public static Transform t;

	void Awake()
	{
		t = transform;
	}
}
