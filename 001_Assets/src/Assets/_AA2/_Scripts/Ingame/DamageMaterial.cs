/*
 * Once a second, copies the hull's damage, capped at 1, into the "_Damage" float of the renderer's
 * material at materialIndex, but only when the damage has changed.
 */
using UnityEngine;

public class DamageMaterial : MonoBehaviour {
	public int materialIndex;
	Hull hull;
	Renderer r;
	float lastTime;
	/// <summary>
	/// Starting at -1 makes the first check differ from any real damage value, so the first update
	/// always writes.
	/// </summary>
	float lastDamage = -1;
	
	public void Start () {
		r = GetComponent<Renderer>();
		hull = Hull.Get(transform);
		lastTime = Time.time+0.01f;
	}

	void FixedUpdate () {
		if(Time.time-lastTime < 0)
			return;
		
		// update timer
		lastTime = Time.time+1f; // update rate of the effect
		if(r == null)
			return;
		if(hull.GetDamage() != lastDamage)
		{
			lastDamage = hull.GetDamage();
			r.materials[materialIndex].SetFloat("_Damage", Mathf.Min(1,lastDamage));
		}
	}
}
