/*
 * Stores one cloud piece's triangle, offset and atlas UV; Init sets these, then lifts the offset
 * so it stays at least 350 units above the ground.
 */
using System;
using UnityEngine;

[Serializable]
public class CloudSegment
{
	public int triangle;
	public float dist;
	public Vector3 offset;
	public Vector2 uv;
	private static int uvIndex;

	public void Init(int t, Vector3 _offset)
	{
		triangle = t;
		offset = _offset;
		// The shared counter walks a 4x4 grid across all segments; for example, index 6 gives
		// 0.25*(1,2) = (0.25,0.5).
		uv = 0.25f * new Vector2(uvIndex / 4, uvIndex % 4);
		uvIndex = (uvIndex + 1) % 16;
		CheckH();
	}
	public void CheckH()
	{
		RaycastHit hit;
		if (Physics.SphereCast(offset + Vector3.up * 500f, 300f, -Vector3.up, out hit, 2000f, (int)Masks.groundLayerMask) && offset.y - hit.point.y < 350f)
			offset.y = hit.point.y + 350f; //keep clouds above ground
	}
}
