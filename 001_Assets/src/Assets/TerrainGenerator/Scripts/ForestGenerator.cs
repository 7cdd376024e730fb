using UnityEngine;

/// <summary>
/// Plants billboard trees on the terrain of a location: positions go to ForestChunks (a grid over the
/// 6000 x 6000 terrain); chunks that got trees during a frame build their meshes at the end of it.
/// </summary>
public class ForestGenerator : MonoBehaviour
{
	public ForestChunk chunkPrefab;
	public int sprites = 3;
	public float treesDistance = 20f;
	public int treesAroundPos = 3;

	const float terrainHalfSize = 3000f;
	const int chunksInRow = 6;

	static ForestGenerator instance;

	ForestChunk[] chunks;
	bool[] changed;

	void Awake()
	{
		instance = this;
		chunks = new ForestChunk[ chunksInRow * chunksInRow ];
		changed = new bool[ chunks.Length ];
		TreeCollision.Reset();
	}

	void OnDestroy()
	{
		if ( instance == this )
			instance = null;
	}

	public static bool Exist()
	{
		return instance != null;
	}

	// the chunk for pos, pos put on the ground where the chunk will plant it (so TreeCollision gets the tree's height)
	ForestChunk GetChunk( ref Vector3 pos )
	{
		RaycastHit hit;
		if ( Physics.Raycast( new Vector3( pos.x, 1010f, pos.z ), -Vector3.up, out hit, 1000f, (int)Masks.groundLayerMask ) )
			pos.y = hit.point.y;
		float size = terrainHalfSize * 2f / chunksInRow;
		int x = Mathf.Clamp( (int)( ( pos.x + terrainHalfSize ) / size ), 0, chunksInRow - 1 );
		int z = Mathf.Clamp( (int)( ( pos.z + terrainHalfSize ) / size ), 0, chunksInRow - 1 );
		int i = x + z * chunksInRow;
		if ( chunks[i] == null )
		{
			chunks[i] = Instantiate( chunkPrefab, Vector3.zero, Quaternion.identity );
			chunks[i].transform.parent = transform;
			chunks[i].Init( sprites );
		}
		changed[i] = true;
		return chunks[i];
	}

	// a few trees at pos, scattered around it when random
	public static void AddTreesAroundPos( Vector3 pos, bool random )
	{
		if ( instance == null )
			return;
		for ( int i = 0; i < instance.treesAroundPos; i++ )
		{
			Vector3 p = pos;
			if ( random )
				p += new Vector3( Random.Range( -1f, 1f ), 0, Random.Range( -1f, 1f ) ) * instance.treesDistance * 2f;
			instance.GetChunk( ref p ).AddTreePos( p );
		}
	}

	public static void AddTreesOnLine( Vector3 a, Vector3 b )
	{
		if ( instance == null )
			return;
		int n = Mathf.Max( 1, (int)( ( b - a ).magnitude / instance.treesDistance ) );
		for ( int i = 0; i <= n; i++ )
		{
			Vector3 p = Vector3.Lerp( a, b, (float)i / n );
			instance.GetChunk( ref p ).AddTreePos( p );
		}
	}

	public static void AddTreeTown( Vector3 pos )
	{
		if ( instance == null )
			return;
		instance.GetChunk( ref pos ).AddTreeTown( pos );
	}

	void LateUpdate()
	{
		bool any = false;
		for ( int i = 0; i < chunks.Length; i++ )
		{
			if ( !changed[i] )
				continue;
			changed[i] = false;
			chunks[i].Generate();
			any = true;
		}
		if ( any )
			Lightmap.Apply();
	}
}
