using UnityEngine;

/*
SLC (Slice Corners) create the frame, mimicking "9-slice scaling" in Unity2D.
	marginU, marginV - values of texture not to scale (on the corners) [0-0.5]	

	gameobject with this script assumed to be size 1x1x1 and centered
	SETUP:
	
		create component MeshFilter
		create component MeshRenderer and add some Material
	
	USAGE:  public void Calculate()
		invoke this function after the object's scale has been changed
*/

public class MUI_setup_SliceCorners : MonoBehaviour
{
	/// <summary>
	/// Set by Calculate so that Start skips rebuilding if Calculate already ran.
	/// </summary>
	protected bool calculated = false;
	public float marginU = 0.2f;
	public float marginV = 0.2f;

	public float borderScale = 1.0f;

	void Start()
	{
		if (!calculated)
		{
			Calculate();
		}
	}

	//this function should be called after scale of object has changed
	public void Calculate()
	{
		calculated = true;

		float mu = marginU;
		float mv = marginV;

		MeshFilter mf = GetComponent<MeshFilter>();

		if (mf == null)
		{
			Debug.LogError("MeshFilter not found!");
			return;
		}

		// Each call builds a new mesh and never reuses the previous one.
		mf.mesh = new Mesh();
		Mesh mesh = mf.sharedMesh;
		mesh.Clear();

		float mu_0 = mu;
		float mv_0 = mv;

		Vector3 scale = transform.localScale;
		// A mirrored x scale is made positive so the inner edges stay inside the quad.
		float sign = Mathf.Sign(scale.x);
		scale.x *= sign;

		// Dividing by scale keeps the corners a fixed size after scaling. Example: marginU 0.2 and
		// scale.x 4 give mu 0.05, which is 0.2 once scaled. Scale must be nonzero.
		mu /= scale.x;
		mv /= scale.y;

		mu *= borderScale;
		mv *= borderScale;

		Vector3[] vertices = new Vector3[] {
			new Vector3(-0.5f, 0.5f, 0),         new Vector3(-0.5f + mu, 0.5f, 0),         new Vector3(0.5f - mu, 0.5f, 0),         new Vector3(0.5f, 0.5f, 0),
			new Vector3(-0.5f, 0.5f - mv, 0),    new Vector3(-0.5f + mu, 0.5f - mv, 0),    new Vector3(0.5f - mu, 0.5f - mv, 0),    new Vector3(0.5f, 0.5f - mv, 0),
			new Vector3(-0.5f, -0.5f + mv, 0),   new Vector3(-0.5f + mu, -0.5f + mv, 0),   new Vector3(0.5f - mu, -0.5f + mv, 0),   new Vector3(0.5f, -0.5f + mv, 0),
			new Vector3(-0.5f, -0.5f, 0),        new Vector3(-0.5f + mu, -0.5f, 0),        new Vector3(0.5f - mu, -0.5f, 0),        new Vector3(0.5f, -0.5f, 0)};

		mesh.vertices = vertices;

		// UVs use the unscaled margins, so the texture corners map without stretch.
		mesh.uv = new Vector2[] { new Vector2(0, 1),     new Vector2(mu_0, 1),     new Vector2(1 - mu_0, 1),     new Vector2(1, 1),
											new Vector2(0, 1 - mv_0), new Vector2(mu_0, 1 - mv_0), new Vector2(1 - mu_0, 1 - mv_0), new Vector2(1, 1 - mv_0),
											new Vector2(0, mv_0),     new Vector2(mu_0, mv_0),     new Vector2(1 - mu_0, mv_0),     new Vector2(1, mv_0),
											new Vector2(0, 0),        new Vector2(mu_0, 0),        new Vector2(1 - mu_0, 0),        new Vector2(1, 0) };



		// uv2 follows the scaled size, one unit per 5 of scale. Example: scale.x 10 spans -1 to 1.
		Vector2[] uv2 = new Vector2[16];
		for (int i = 0; i < 16; i++)
		{
			uv2[i].x = (vertices[i].x * scale.x) / 5.0f;
			uv2[i].y = (vertices[i].y * scale.y) / 5.0f;
		}

		mesh.uv2 = uv2;

		// Nine quads over the 4x4 vertex grid, row by row, two triangles each.
		mesh.triangles = new int[] {
		0, 1, 4,    1,5,4,          1,2,5,   2,6,5,          2,3,6,      3,7,6,
		4, 5, 8,    5,9,8,          5,6,9,   6,10,9,         6,7,10,     7,11,10,
		8, 9, 12,   9,13,12,        9,10,13, 10,14,13,       10,11,14,   11,15,14 };

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
}
