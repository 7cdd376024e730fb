using UnityEngine;

/*
	SLS_V (Slice Sides Vertical) create the vertical bar, stretching its sides part.
	margin - value of texture not to scale (on the sides) [0-0.5]	
*/

public class MUI_setup_SliceSides_Vertical : MonoBehaviour
{
	[Tooltip("Margin: how much texture \nat the sides will not\n be stretched [0-0.5]")]
	public float margin = 0.2f;

	void Start()
	{
		Calculate();    //repair texts if the scene will be r'estored from file
	}

	//this function should be called after scale of object has changed
	public void Calculate()
	{
		Material mat = GetComponent<Renderer>().sharedMaterial;

		if (!mat)
		{
			Debug.Log("Missing material on obj: " + gameObject.name);
			return;
		}

		Vector2 tscale = mat.GetTextureScale("_MainTex");

		// Mirrors SliceSides with the axes swapped: the caps are at top and bottom, and mu
		// compares y to x.
		float mu = tscale.y / tscale.x;

		Texture t = mat.GetTexture("_MainTex");
		mu *= t.height * 1.0f / t.width;

		//account for parents scale:
		Vector3 tmscale = transform.localScale;

		// Multiplies every ancestor's scale into a world scale, ignoring rotation.
		Transform tr = transform.parent;

		while (tr)
		{
			tmscale.x *= tr.localScale.x;
			tmscale.y *= tr.localScale.y;
			tmscale.z *= tr.localScale.z;

			tr = tr.parent;
		}

		mu /= tmscale.y;
		mu *= tmscale.x;

		MeshFilter mf = GetComponent<MeshFilter>();

		if (mf == null)
		{
			Debug.LogError("MeshFilter not found!");
			return;
		}

		mf.mesh = new Mesh();  
		Mesh mesh = mf.sharedMesh;
		mesh.Clear();

		// Vertices run bottom to top, the right column first, then the left.
		mesh.vertices = new Vector3[]
			{
			new Vector3(0.5f, -0.5f, 0),
			new Vector3(0.5f , -0.5f + margin * mu, 0),
			new Vector3(0.5f, 0.5f - margin * mu, 0),
			new Vector3(0.5f, 0.5f, 0),
			new Vector3(-0.5f, -0.5f, 0),
			new Vector3(-0.5f , -0.5f + margin * mu, 0),
			new Vector3(-0.5f, 0.5f - margin * mu, 0),
			new Vector3(-0.5f, 0.5f, 0)
			};

		mesh.uv = new Vector2[]
			{
			new Vector2(1, 0),      new Vector2(1, margin),
			new Vector2(1, 1.0f - margin),      new Vector2(1, 1),
			new Vector2(0, 0),      new Vector2(0, margin),
			new Vector2(0, 1.0f - margin),      new Vector2(0, 1)
			};

		// Three quads stacked along y.
		mesh.triangles = new int[]
		{
			4,  1,  0,
			5,  1,  4,
			6,   2,  5,
			2,  1,  5,
			6,   3,  2,
			7,  3,  6
		};

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
}
