using UnityEngine;
using System.Collections.Generic;

/** Pooled explosion and smoke effects, one pool per eFX; the prefab of an effect is "FX/<eFX name>" in Resources. */
public class FX_Effect : MonoBehaviour
{
	public float lifeTime = 3f;		// seconds until the effect goes back to its pool; 0 = until hidden

	static Dictionary<eFX, List<FX_Effect>> pools = new Dictionary<eFX, List<FX_Effect>>();

	Vector3 velocity;
	Transform follow;
	Vector3 followOffset;
	float hideTime;

	public static FX_Effect Get(eFX type, Vector3 pos)
	{
		return Get(type, pos, Vector3.zero);
	}

	// null for eFX.nothing (no effect)
	public static FX_Effect Get(eFX type, Vector3 pos, Vector3 velocity)
	{
		if (type == eFX.nothing)
		{
			return null;
		}
		List<FX_Effect> pool;
		if (!pools.TryGetValue(type, out pool))
		{
			pool = new List<FX_Effect>();
			pools.Add(type, pool);
		}
		pool.RemoveAll(e => e == null);
		FX_Effect fx = pool.Find(e => !e.gameObject.activeSelf);
		if (fx == null)
		{
			fx = Create(type);
			pool.Add(fx);
		}
		fx.transform.parent = null;
		fx.transform.position = pos;
		fx.velocity = velocity;
		fx.follow = null;
		fx.hideTime = fx.lifeTime > 0 ? Time.time + fx.lifeTime : float.MaxValue;
		fx.gameObject.SetActive(true);
		return fx;
	}

	// an effect without a prefab is a bare object, so callers can place it
	static FX_Effect Create(eFX type)
	{
		GameObject prefab = Resources.Load<GameObject>("FX/" + type);
		GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("FX " + type);
		FX_Effect fx = go.GetComponent<FX_Effect>();
		if (fx == null)
		{
			fx = go.AddComponent<FX_Effect>();
		}
		return fx;
	}

	public void Follow(Transform t)
	{
		follow = t;
		if (t != null)
		{
			followOffset = transform.position - t.position;
		}
	}

	public void Rotate(Transform t)
	{
		transform.rotation = t.rotation;
	}

	public void Detach()
	{
		follow = null;
		transform.parent = null;
	}

	public void Hide()
	{
		Detach();
		gameObject.SetActive(false);
	}

	public void HideAfterSeconds(float seconds)
	{
		hideTime = Time.time + seconds;
	}

	void LateUpdate()
	{
		if (Time.time >= hideTime)
		{
			Hide();
			return;
		}
		if (follow != null)
		{
			transform.position = follow.position + followOffset;
		}
		else
		{
			transform.position += velocity * Time.deltaTime;
		}
	}
}
