using UnityEngine;

/** Graphics settings found at run time: the highest shader LOD that renders here, and the clouds object of the location. */
public static class GraphicQuality
{
	public static int maxShadersLOD = 300;

	public static GameObject clouds;
}
