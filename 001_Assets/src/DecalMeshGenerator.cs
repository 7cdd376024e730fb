/*
 * In the editor, ticking generateNow calls Generate once on the next Update. Gizmos outline a
 * rectangle for each child that has children, with that child and its first child as opposite
 * corners.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DecalMeshGenerator : MonoBehaviour 
{
	public bool generateNow;
	
	void Update()
	{
		if (!generateNow)
			return;

		generateNow = false;
		Generate();
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		foreach (Transform  child in transform)
		{
			if (child.childCount >= 1)
			{
				Transform neighbour = child.GetChild(0);
				// pos1 and pos2 swap heights so both side edges are vertical, making an upright
				// rectangle.
				Vector3 pos1 = child.position;
				pos1.y = neighbour.position.y;
				Vector3 pos2 = neighbour.position;
				pos2.y = child.position.y;
				Gizmos.DrawLine(child.position, pos1);
				Gizmos.DrawLine(neighbour.position, pos1);
				Gizmos.DrawLine(child.position, pos2);
				Gizmos.DrawLine(neighbour.position, pos2);
			}
		}
	}
	
	void Generate()
	{
		
	}
}
