/*
 * Keeps a few clumps of small asteroids appearing in front of the player's plane. Awake creates
 * four chunk objects. The first instance builds one merged mesh from 35 randomly placed asteroids
 * and stores it in the static cacheMesh. Every chunk, including those of later instances, then
 * shows that same mesh. LateUpdate moves one chunk at a time, round robin, ahead of the plane
 * every respTime seconds.
 */
using UnityEngine;


//---------------------------------------------------------------------------------------

public class AsteroidFieldMicro : MonoBehaviour
{//=======================================
	public GameObject[] prefabBig;
	public int radius = 2000;
	public float aScale = 150f;
	public float respTime = 1f;
	public float respDist = 450f;
	public GameObject[] chunk;
	int chunksNum = 4;
	/// <summary>
	/// Shared by all instances and kept across scene loads; once it is set, Awake skips the build.
	/// </summary>
	static Mesh cacheMesh;

	//---------------------------------------------------------------------------------------
	public void RestoreMesh(GameObject go, Material mat)
	{//..........................................
		MeshRenderer mr = go.GetComponent<MeshRenderer>();
		if (!mr)
		{
			go.AddComponent<MeshRenderer>();
			mr = go.GetComponent<MeshRenderer>();
		}

		mr.material = mat;
		// The material is reset to the whole texture rather than one atlas tile.
		mr.material.mainTextureOffset = new Vector2(0,0);
		mr.material.mainTextureScale = new Vector2(1,1);

		MeshFilter mf = go.GetComponent<MeshFilter>();
		if (mf == null)
		{
			go.AddComponent<MeshFilter>();
			mf = go.GetComponent<MeshFilter>();
		}
		mf.mesh = cacheMesh;
	}//.........................................


	//---------------------------------------------------------------------------------------
	public void Awake()
	{//..........................................
		Material mat = prefabBig[0].GetComponent<Renderer>().material;

		chunk = new GameObject[chunksNum];

		for(int i = 0 ; i < chunksNum ; i++)
		{
			chunk[i] = new GameObject();
			chunk[i].name = "Micro asteroids";
			// When a mesh is already cached, every chunk is filled at once and the template prefab
			// is destroyed.
			if(cacheMesh != null)
				RestoreMesh(chunk[i], mat);

		}
		if(cacheMesh != null)
		{
			Destroy(prefabBig[0]);
			return;
		}

		// Uses the same 4×4 atlas cloning as the far field, so prefabBig must have at least 16
		// slots.
		for(int i = 1  ; i  < 16  ; i++)
		{
			prefabBig[i] = Instantiate<GameObject>( prefabBig[0]);
			prefabBig[i].name = "A";
			prefabBig[i].GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(i%4, i/4) * 0.25f );
		}

		int asteroidCount = 35;
		int np = prefabBig.Length;
		int n = Random.Range(0, np);

		GameObject go;
		Vector3 eulerAngles = new Vector3(0, 180, 0);
		for(int i = 0 ; i < asteroidCount ; i++)
		{
			go = Instantiate(prefabBig[n++ % np], Vector3.zero, Quaternion.identity);
			go.transform.parent = chunk[0].transform;
			go.name = "A";
			// Positions fill a box in chunk[0]'s space: ±1.5 × radius across, ±0.5 × radius high,
			// and 0 to 0.5 × radius deep. With radius 2000 that is 6000 by 2000 by 1000 units.
			go.transform.localPosition = new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1.0f, 1.0f) * 0.5f, Random.Range(0, 0.5f)) * radius;
			go.transform.localScale *= aScale;
			eulerAngles.z = Random.Range(0, 80);
			// Every asteroid gets yaw 180 and a random roll of 0 to 79 degrees.
			go.transform.localEulerAngles = eulerAngles;
		}
		for(int i = 0  ; i < 16  ; i++)
		{
			Destroy(prefabBig[i]);
		}


		go = chunk[0];

		MergeMesh mm = go.AddComponent<MergeMesh>();
		mm.mergeToOneMaterial = true;
		// The limit counts the 35 placed asteroids plus the 16 templates, whose Destroy has not
		// yet taken effect.
		mm.maxObjectsToMerge = asteroidCount + 16;
		mm.MergeMeshNow();

		Tangent t = go.AddComponent<Tangent>();
		t.CreateTangent(go.GetComponent<MeshFilter>().mesh);

		cacheMesh = go.GetComponent<MeshFilter>().mesh;



		Destroy(mm);
		Destroy(t);

		cacheMesh = go.GetComponent<MeshFilter>().mesh;

		// chunk[0] already holds the merged mesh, so only chunks 1 to 3 are filled from the cache.
		for(int i = 1 ; i < chunksNum ; i++)
		{
			RestoreMesh(chunk[i] , mat);
		}


	}//.........................................

	//---------------------------------------------------------------------------------------
	private float time = 0;
	private int chunkI = 0;
	public void LateUpdate()
	{//..........................................
		// Runs at most once per respTime seconds.
		if(time > Time.time)return;
		time = Time.time + respTime;
		
		Transform plane = null;
		if(PlayerSquadron.GetPlaneBody() != null)
			plane = PlayerSquadron.GetPlaneBody().transform;

		if(plane != null)
		{
			// Moves the next chunk in turn. With four chunks and respTime 1, each chunk stays in
			// place for about four seconds.
			chunkI = (++chunkI)%chunksNum;
			
			
			Transform cur = chunk[chunkI].transform;

			float l = PlaneSteering.GetJoystick().x;

			// The chunk is placed respDist ahead of the plane, shifted against the joystick's x.
			// With l = 0.5 the offset is forward minus right, times 450 by default.
			cur.position = plane.position + (plane.forward + plane.right*l* -2f) * respDist;
			// The chunk is turned to face the plane, then given a random roll about that facing
			// axis.
			cur.LookAt(plane);
			cur.Rotate(0, 0, Random.Range(0, 360));

		}
	}//.........................................



}
