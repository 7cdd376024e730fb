using UnityEngine;

/*
	SLS (Slice Sides) create the frame, mimicking "3-slice scaling" in Unity2D.
	margin - value of texture not to scale (on the sides) [0-0.5]	

	USAGE:  public void Calculate()
		invoke this function after the gameobject has been scaled
*/

[ExecuteAlways]
public class MUI_setup_SliceSides : MonoBehaviour
{
	[Tooltip("Margin: how much texture \nat the sides will not\n be stretched [0-0.5]")]
	public float margin = 0.2f;

	void Start()
	{
		// With ExecuteAlways this also runs in the editor, rebuilding the mesh when a scene loads.
		Calculate(); //repair texts if the scene will be r'estored from file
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
		// mu keeps the end caps at the texture's aspect. Example: a 256x64 texture at tiling 1 and
		// world scale (4,1) gives mu 1, so a 0.2 margin is 0.8 world units.
		float mu = tscale.x / tscale.y;

		// A texture must be assigned to _MainTex.
		Texture t = mat.GetTexture("_MainTex");
		mu *= t.width * 1.0f / t.height;

		//account for scstle:
		Vector3 tmscale = transform.localScale;

		Transform tr = transform.parent;

		// Multiplies every ancestor's scale into a world scale, ignoring rotation.
		while (tr)
		{
			tmscale.x *= tr.localScale.x;
			tmscale.y *= tr.localScale.y;
			tmscale.z *= tr.localScale.z;

			tr = tr.parent;
		}

		mu /= tmscale.x;
		mu *= tmscale.y;

		MeshFilter mf = GetComponent<MeshFilter>();

		if (mf == null)
		{
			Debug.LogError("MeshFilter not found!");
			return;
		}

		mf.mesh = new Mesh();
		Mesh mesh = mf.sharedMesh;
		mesh.Clear();

		mesh.vertices = new Vector3[]
			{
			new Vector3(-0.5f, 0.5f, 0),                    new Vector3(-0.5f + margin * mu, 0.5f, 0),
			new Vector3(0.5f - margin * mu , 0.5f, 0),      new Vector3(0.5f, 0.5f, 0),
			new Vector3(-0.5f, -0.5f, 0),                   new Vector3(-0.5f + margin * mu, -0.5f, 0),
			new Vector3(0.5f - margin * mu, -0.5f, 0),      new Vector3(0.5f, -0.5f, 0)
			};

		// UV margins stay unscaled so the caps are not stretched.
		mesh.uv = new Vector2[]
			{
			new Vector2(0, 1),      new Vector2(margin, 1),
			new Vector2(1.0f - margin, 1),      new Vector2(1, 1),
			new Vector2(0, 0),      new Vector2(margin, 0),
			new Vector2(1.0f - margin, 0),      new Vector2(1, 0)
			};

		mesh.triangles = new int[]
		{
			0,  1,  4,
			1,  5,  4,
			1,  2,  5,
			2,  6,  5,
			2,  3,  6,
			3,  7,  6
		};

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
}
