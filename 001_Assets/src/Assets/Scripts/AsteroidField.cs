/*
 * Spawns a spiral of large rotating asteroids and a wider band of small static ones as children of
 * this object. Each asteroid gets a material and a mesh collider on layer 8. The static instance
 * lets RemoveBigAstroids hide the whole field from other code.
 */
using UnityEngine;

public class AsteroidField : MonoBehaviour 
{
	public GameObject[] prefabBig;
	public GameObject[] prefabSmall;
	public Material matBig;
	public Material matSmall;
	public int bigNum = 20;
	public int smallNum = 200;
	public int bigScale = 80;
	public int smallScale = 20;
	static AsteroidField instance;

	void Prepare(GameObject go, Material m, bool stat)
	{
		go.GetComponent<Renderer>().material = m;
		go.AddComponent<MeshCollider>();
		go.layer = 8;
		// Big asteroids are not marked static and get an AsteroidRotator; small ones stay static
		// and never turn.
		go.isStatic = stat;
		if(!stat)
		{
			go.AddComponent<AsteroidRotator>();

		}

		


	}//.........................................


	//---------------------------------------------------------------------------------------
	void Awake()
	{//..........................................
		// The most recently awoken field overwrites the static reference.
		instance = this;
	}//.........................................
	
	void Start () 
	{
		int prefabCount = prefabBig.Length;
		// A random start index, stepped and wrapped with modulo, cycles through the prefabs. The
		// array must not be empty when bigNum is above 0.
		int n = Random.Range(0, prefabCount);

		GameObject go;
		for(int i = 0 ; i < bigNum ; i++)
		{
			go = Instantiate(prefabBig[n++ % prefabCount], Vector3.zero, Quaternion.identity);
			go.transform.parent = transform;
			// Integer yaw makes three full turns over the set: with bigNum 20, each asteroid sits
			// 54° further round. Its distance grows by 1700/20 = 85 per step, from 800 to 2415.
			go.transform.Rotate(Random.Range(-25, 25), i * 3 * 360 / bigNum, 0);
			go.transform.localPosition = go.transform.forward * (800 + i * (1700/ bigNum));
			go.transform.localScale *= bigScale * Random.Range(0.8f, 1.22f);
			go.transform.Rotate(Random.Range(0, 40), Random.Range(0, 360), Random.Range(0, 360));
			Prepare(go, matBig, false);
		}

		prefabCount = prefabSmall.Length;
		n = Random.Range(0, prefabCount);

		for(int i = 0 ; i < smallNum ; i++)
		{
			go = Instantiate(prefabSmall[n++ % prefabCount], Vector3.zero, Quaternion.identity);
			go.transform.parent = transform;
			go.transform.Rotate(Random.Range(-40, 40), i * 3 * 360 / smallNum, 0);
			// Small asteroids spread outward from 800 by 2000/smallNum per step, plus a random
			// jitter of -150 to 249. With 200 asteroids that is 10 units per step.
			go.transform.localPosition = go.transform.forward * (800 + i * (2000/ smallNum) + Random.Range(-150, 250));
			go.transform.localScale *= smallScale * Random.Range(0.8f, 1.5f);
			go.transform.Rotate(Random.Range(0, 40), Random.Range(0, 360), Random.Range(0, 360));
			Prepare(go, matSmall, true);
		}

	}

	public static void RemoveBigAstroids()
	{
		if(instance == null)return;
		// Deactivates the whole field, including the small asteroids, not only the big ones.
		instance.gameObject.SetActive(false);
	}


}
