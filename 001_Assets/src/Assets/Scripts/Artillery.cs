/*
 * Plays a shooting animation and spawns a muzzle effect at random intervals.
 */
using UnityEngine;

public class Artillery : MonoBehaviour 
{
	public eFX shootFX;
	public Transform shootPos;
	public Animation anim;
	public string shootAnimName;
	float time = 100000;

	void Start () 
	{
		// The first shot comes 15 to 25 seconds after start; after that, shots come every 8 to 20
		// seconds.
		time = Time.time + Random.Range(15f, 25f);

	}
	

	void Update () 
	{
		if(time > Time.time)return;
		Shoot();

	}

	void Shoot()
	{
		anim.Play(shootAnimName);

		FX_Effect s = FX_Effect.Get(shootFX, shootPos.position);
		// The rotation is set only when FX_Effect.Get returned an effect.
		if(s) s.transform.rotation = shootPos.rotation;
		time = Time.time + Random.Range(8f, 20f);

	}

}
