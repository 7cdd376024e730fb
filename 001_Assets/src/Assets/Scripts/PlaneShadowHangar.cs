/*
 * The static instance is the transform of the last shadow to wake, moved through SetPosition.
 * Update watches PlayerShipsInBase.currentShip. On a change, the shadow texture is swapped for
 * that ship's ShipShopParams shadow two frames later.
 */
using UnityEngine;
using System.Collections;

public class PlaneShadowHangar : MonoBehaviour
{
	GameObject plane;
	Renderer r;
	static Transform instance;

	public void Awake()
	{
		r = gameObject.GetComponent<Renderer>();
		instance = transform;
	}

	public static void SetPosition(Vector3 pos, Quaternion rot)
	{
		instance.position = pos;
		instance.rotation = rot;
		// Applies rot, then tilts a further 90 degrees about the local X axis.
		instance.Rotate(90, 0, 0);
	}

	public void Update()
	{
		if (plane == PlayerShipsInBase.currentShip)
			return;

		plane = PlayerShipsInBase.currentShip;
		StartCoroutine(UpdateLater());
	}

	public IEnumerator UpdateLater()
	{
		yield return null;
		yield return null;
		if (plane == null)
			yield break;
		var param = plane.GetComponent<ShipShopParams>();
		if (param == null)
			yield break;
		r.material.mainTexture = param.shadow;
	}
}
