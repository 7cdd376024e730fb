/*
 * Once the Hull is missing or no longer alive, swaps in the destroyed material and enables smoke,
 * then raises the _Color1 alpha by 0.1 per second until it passes 0.9.
 */
using UnityEngine;

public class ZeppelinDestroyed : MonoBehaviour {

public Material mat;
public Renderer rend;
public GameObject smoke;
private Hull hull;
private bool work;

public float fire;

// Use this for initialization
void Start () {
	
	work = false;
	hull = GetComponent<Hull>();
}

// Update is called once per frame
void Update () {
	
	if(work)
	if(fire<0.9f)
	{
		fire+=Time.deltaTime*0.1f;
		
		Color c = rend.material.GetColor("_Color1");
		c.a = fire;
		rend.material.SetColor("_Color1", c);		
	}

	if(!work)
	if(hull == null || !hull.IsAlive())
	{
		work = true;
		rend.material = mat;
		
		smoke.SetActive(true);
	}
		
}
}
