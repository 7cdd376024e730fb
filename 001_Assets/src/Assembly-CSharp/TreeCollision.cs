/*
 * Stores tree positions in a grid of 50-unit chunks covering -3000 to 3000 on x and z, and answers
 * whether a point lies near a tree. Add shifts each position into the positive range and appends
 * it to its chunk. Check applies the same x and z shift and tests only the point's own chunk, so
 * trees just across a chunk border are not found.
 */
using UnityEngine;

[System.Serializable]
public class CollisionChunk
{
	public float maxH;
	public Vector3[] pos;
	public int num;

	public bool Check(Vector3 v)
	{
		if (v.y > maxH)
			return false;
		
		int i = num;
		// A point counts as near when it is within 10 units, that is, when its squared distance is
		// under 100.
		while(i-- > 0)
			if ((v - pos[i]).sqrMagnitude < 100f)
				return true;
		return false;
	}

	public void Add(Vector3 v)
	{
		// Each chunk holds at most 128 trees; further ones are logged and dropped.
		if (num > 127) {
			Debug.Log("tree in chunk>127");
			return;
		}
		
		if (pos == null)
			pos = new Vector3[128];
		
		pos[num] = v;
		maxH = Mathf.Max( v.y, maxH );
		
		num++;
	}
}

public class TreeCollision : MonoBehaviour
{
	public static int chunkSize = 50;
	public static int rowSize = 120; // 3000*2 / 50
	public static CollisionChunk[] chunk;
	
	public static void Reset()
	{
		chunk = null;
	}
	
	public static void Add( Vector3 pos )
	{
		if (Mathf.Abs(pos.x) >= 3000 || Mathf.Abs(pos.z) >= 3000)
			return;
		
		// y is raised by 10 here but not in Check, so stored points sit 10 above the real ones for
		// both the height test and the distance test.
		pos += new Vector3(3000,10,3000);
		
		if (chunk == null ) {
			rowSize = 6000 / chunkSize;
			chunk = new CollisionChunk[ rowSize * rowSize ];
		}
		
		int index = Index(pos);
		if (chunk[index] == null)
			chunk[index] = new CollisionChunk();
		
		chunk[index].Add(pos); 
	}
	
	public static int Index( Vector3 pos )
	{
		int x = (int) (pos.x / chunkSize);
		int y = (int) (pos.z / chunkSize);
		// Example: a shifted point at (125, y, 3010) falls in column 2 and row 60, giving index 2
		// + 60*120 = 7202.
		return Mathf.Clamp( x + y * rowSize, 0, chunk.Length - 1 );
	}
	
	public static bool Check( Vector3 pos )
	{
		if (chunk == null)
			return false;
		
		if (Mathf.Abs(pos.x) > 3000 || Mathf.Abs(pos.z) > 3000)
			return false;
		
		pos += new Vector3(3000,0,3000);	
		
		int index = Index(pos);
		if (chunk[index] == null)
			return false;
		
		return chunk[index].Check(pos);
	}
}
