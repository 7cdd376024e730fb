using UnityEngine;

/** The location's light: sun direction, dark sky flag, landing lights colour. */
public class Weather : MonoBehaviour
{
	public static Weather instance;
	public static Transform sun;
	public static Vector2 lightmapSunDir;	// the sun's direction over the ground (x, z), the way tree shadows fall

	public Transform sunLight;
	public bool darkBackground;
	public Color landingWayColor = Color.white;

	void Awake()
	{
		instance = this;
		sun = sunLight != null ? sunLight : transform;
		Vector3 f = sun.forward;
		lightmapSunDir = new Vector2(f.x, f.z).normalized;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			sun = null;
		}
	}

	public static bool IsDarkBkg()
	{
		return instance != null && instance.darkBackground;
	}
}
