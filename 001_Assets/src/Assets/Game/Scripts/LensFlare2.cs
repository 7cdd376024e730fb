/*
 * Draws a lens flare as one mesh of six coloured quads, each cut from a 2x2 texture atlas, and
 * passes the sun's screen direction and strength to shaders. Update eases a fade toward 0 while a
 * raycast toward the sun hits hull or ground, and keeps this object 4 units from its parent toward
 * the sun.
 */
using UnityEngine;

public class LensFlare2 : MonoBehaviour
{
	Mesh mesh;
	public Vector3[] vertices;
	public Color[]   colors;
	public Vector2[] uv;
	public int[]     triangles;

	float mul = 1f;

	readonly Vector3[] vert = new Vector3[] {
		new Vector3 (-0.5f, -0.5f, 0f),
		new Vector3 (-0.5f,  0.5f, 0f),
		new Vector3 ( 0.5f,  0.5f, 0f),
		new Vector3 ( 0.5f, -0.5f, 0f)
	};

	readonly Vector2[] uvs = new Vector2[] { 
		new Vector2 (0f, 0f), 
		new Vector2 (0f, 1f),
		new Vector2 (1f, 1f),
		new Vector2 (1f, 0f)
	};

	readonly int[] triangle = new int[] {
		0, 1, 2,
		0, 2, 3
	};

	Color[] color =   new Color[] {
		new Color(0f     ,0.125f,0.25f,0.01f),
		new Color(0.24f  ,0.24f ,0.24f,0.05f),
		new Color(0.1f   ,0.03f ,0f   ,0.4f ),
		new Color(0.15f  ,0.15f ,0.225f,1f),
		new Color(0f     ,0.1f  ,0.7f ,0.8f ),
		new Color(0.1f   ,0.2f ,0.3f ,.25f)
	};

	readonly int[] uvIndex = new int[] {
		0, 2, 1, 3, 0, 3
	};
	
	/// <summary>
	/// color, uvIndex and scale are read once per quad and must stay the same length, because
	/// CreateMesh takes the quad count from color.
	/// </summary>
	readonly float[] scale = new float[] {
		16f, 4.5f, 2f, 1.2f, .4f, .3f
	};

	public void Start()
	{
		CreateMesh();        
		UpdateMesh();
	}

	static float mul2 = 1f;
	
	public static void SetMul(float f)
	{
		mul2 = f;
	}

	public void Update()
	{
		if ( PlaneCamera.t == null || Weather.sun == null ) return;

		float x = Vector3.Dot( PlaneCamera.t.right, Weather.sun.forward );
		float y = Vector3.Dot( PlaneCamera.t.up, Weather.sun.forward );
		float z = -Vector3.Dot( PlaneCamera.t.forward, Weather.sun.forward );

		if ( Physics.Raycast( transform.parent.position, -Weather.sun.forward, 6000f, Masks.hullGroundLayerMask ) )
            mul = Mathf.Lerp( mul, 0f, Time.deltaTime * 2f );
		else
            mul = Mathf.Lerp( mul, 1f, Time.deltaTime * 2f );
		
		Shader.SetGlobalVector( "_FlareDir", new Vector4( x, y, 0, 0 ) );
		// Flare strength is z squared, times the occlusion fade, times the static multiplier set
		// by SetMul; for example z 0.5, mul 1 and mul2 1 give 0.25.
		Shader.SetGlobalFloat( "_FlareMul", z * z * mul * mul2);
		
		transform.position = transform.parent.position - Weather.sun.forward * 4f;
	}

	public void CreateMesh()
	{
		int count = color.Length;

		vertices = new Vector3[count * 4];
		colors = new Color[count * 4];
		uv = new Vector2[count * 4];
		triangles = new int[count * 6];

		int i = 0;
		for ( i = 0; i < count * 4; i++ )
		{
			vertices[i] = vert[i % 4] * scale[i / 4];
			if ( i < 4 )
				vertices[i].y *= 0.07f;
			
			// uvIndex picks the atlas cell as column index%2 and row index/2; for example 3 gives
			// offset (1,1), so after halving, the quad spans uv (0.5,0.5) to (1,1).
			uv[i] = new Vector2( uvIndex[i / 4] % 2, uvIndex[i / 4] / 2 ) + uvs[i % 4];
			uv[i] *= 0.5f;
			
			colors[i] = color[i / 4];
		}

		for ( i = 0; i < count * 6; i++ )
		{
			// Each quad adds 4 to the vertex base, so quad 2 yields 8,9,10,8,10,11.
			triangles[i] = (i / 6 * 4 + triangle[i % 6]);
		}

		mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

	public void UpdateMesh()
	{
		var filter = GetComponent<MeshFilter>();
		if (filter == null) {
			Debug.LogError("MeshFilter not found!");
			return;
		}
		filter.mesh = mesh;
	}
}
