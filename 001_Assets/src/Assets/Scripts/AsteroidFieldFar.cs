/*
 * Builds a distant asteroid shell as one merged mesh and caches it statically, keyed by the
 * asteroid count. On Awake, a cached mesh for the same num is reused. Otherwise prefabBig[0] is
 * cloned into 16 atlas variants and num copies are scattered around a sphere. MergeMesh then
 * combines them into this object's mesh and tangents are generated. Finally the result is cached
 * and this component removes itself.
 */
using UnityEngine;

public class AsteroidFieldFar : MonoBehaviour 
{
	public GameObject[] prefabBig;
	public int num = 3000;
	public int radius = 2000;
	public float aScale = 150f;
	/// <summary>
	/// The cache persists across scene loads. Its key is only num, so two fields with the same
	/// count share one mesh.
	/// </summary>
	static System.Collections.Generic.Dictionary<int,  Mesh>cacheMeshes;
	/// <summary>
	/// Gives the relative size of each asteroid, cycled by index, so the first few of every 22 are
	/// the largest.
	/// </summary>
	private float[] scaleArr = new float[]{14, 12, 10, 9, 8.5f, 8, 7.5f, 7, 7, 6.5f, 6.5f, 6 , 6, 6, 5.5f, 5.5f, 5.5f, 5.5f, 5f, 5f, 4.5f, 4.5f};

	public void SaveMesh(Mesh mesh)
	{
		if (cacheMeshes == null)
        {
            cacheMeshes = new System.Collections.Generic.Dictionary<int,  Mesh>();
		}
		// Dictionary.Add throws on a duplicate key, but Awake calls SaveMesh only after
		// RestoreMesh found no entry for num.
		cacheMeshes.Add(num, mesh);
	}

	public bool RestoreMesh()
	{
		if(cacheMeshes == null)
			return false;

		if(!cacheMeshes.ContainsKey(num))
			return false;

		Mesh mesh = cacheMeshes[num];
		MeshRenderer mr = GetComponent<MeshRenderer>();
		if (!mr)
		{
			gameObject.AddComponent<MeshRenderer>();
			mr = GetComponent<MeshRenderer>();
		}

		mr.material = prefabBig[0].GetComponent<Renderer>().material;
		// The material is reset to the whole texture rather than one atlas tile.
		mr.material.mainTextureOffset = new Vector2(0,0);
		mr.material.mainTextureScale = new Vector2(1,1);

		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null)
		{
			gameObject.AddComponent<MeshFilter>();
			mf = GetComponent<MeshFilter>();
		}

		mf.mesh = mesh;

		return true;
	}

	public void Awake()
	{
		if(RestoreMesh())
			return;

		Transform mainRoot = new GameObject().transform;
		mainRoot.parent = transform;


		prefabBig[0].transform.parent = mainRoot;
		// prefabBig needs at least 16 slots. Clone i uses tile (i%4, i/4) of a 4×4 atlas, so clone
		// 6 gets offset (0.5, 0.25).
		for(int i = 1  ; i  < 16  ; i++)
		{
			prefabBig[i] = Instantiate<GameObject>( prefabBig[0]);
			prefabBig[i].GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(i%4, i/4) * 0.25f );
			prefabBig[i].transform.parent = mainRoot ;
		}



		int np = prefabBig.Length;
		int n = Random.Range(0, np);

		GameObject go;
		for(int i = 0 ; i < num ; i++)
		{
			go = Instantiate(prefabBig[n++ % np], Vector3.zero, Quaternion.identity);
			go.transform.parent = mainRoot;
			float ss = Random.Range(-1.0f, 1.0f);
			// Squaring ss pulls pitch toward zero: ss = 0.5 gives 15° and ss = -1 gives -60°. Most
			// asteroids therefore lie near the horizontal band.
			go.transform.Rotate(ss*ss * (ss<0 ? -60 : 60), Random.Range(0, 360), 0);
			// Each copy sits one unit farther out than the previous one, from radius to radius +
			// num - 1.
			go.transform.localPosition = go.transform.forward * (radius + i);
			go.transform.localScale *= aScale * scaleArr[i % scaleArr.Length] * Random.Range(0.9f, 1.1f);
			go.transform.Rotate(0, 0, Random.Range(0, 360));
		}
		for(int i = 0  ; i < 16  ; i++)
		{
			Destroy(prefabBig[i]);
		}


		MergeMesh mm = gameObject.AddComponent<MergeMesh>();
		mm.mergeToOneMaterial = true;
		// The limit allows for the num copies plus the 16 templates, which Destroy does not remove
		// until the end of the frame.
		mm.maxObjectsToMerge = num + 16;
		mm.MergeMeshNow();

		Destroy(mainRoot.gameObject);

		Tangent t = gameObject.AddComponent<Tangent>();
		 t.CreateTangent(GetComponent<MeshFilter>().mesh);

		Destroy(mm);
		Destroy(t);

		SaveMesh(GetComponent<MeshFilter>().mesh);
		// Only the built mesh remains; this component is removed after it has been cached.
		Destroy(this);

	}


}
