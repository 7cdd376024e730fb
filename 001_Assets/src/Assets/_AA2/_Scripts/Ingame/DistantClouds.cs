/*
 * Builds up to 16 upright cloud quads on a ring of radius 4000 around this object and puts them
 * into its MeshFilter; Create forwards to the instance set in Awake and does nothing without one.
 */
using UnityEngine;

public class DistantClouds : MonoBehaviour {
	
	static DistantClouds instance;
	
	public static int[] rnd = new int[]{12, 0, 6, 8, 11, 4, 7, 2, 15, 13, 1, 9, 5, 3, 14, 10};

	Mesh mesh;
	
	public void Awake () {
		instance = this;
	}
	
	public static void Create (int n) {
		if (instance != null)
			instance.GenerateMesh(n);
	}
	
	void GenerateMesh (int num) {
		// Counts of zero or less leave the current mesh untouched.
		num = Mathf.Clamp(num, 0, 16);
		if (num < 1) return;
		
		// ---------------------------------------- create mesh
		
		Vector3[] v = new Vector3[num*4];
		int[] t = new int[num*6];
		Vector2[] u = new Vector2[num*4];
		Color[] c = new Color[num*4];
		
		int r = Random.Range(0, 16);
		for (int i = 0; i < num; i ++)
		{
			// Each table entry times π/8 picks one of 16 directions 22.5 degrees apart, stepping
			// on from a random start.
			float dir = rnd[(r++) % 16] * Mathf.PI / 8f;
			Vector3 pos = new Vector3( Mathf.Sin(dir), 0f, Mathf.Cos(dir) );
			// The horizontal perpendicular to pos gives the quad's width axis, so the quad faces
			// the centre.
			Vector3 w1 = new Vector3( pos.z, 0f, -pos.x );
			
			// The half-width is 2500, so a quad is 5000 wide and 1000 tall.
			int s = 2500; 
			
			Vector3 h = Vector3.up* s / 2.5f;
			w1 *= s;
			pos *= 4000f;
			
			int j = i*4;
			v[j] 	 = pos-w1;
			v[j+1] = pos+w1;
			v[j+2] = pos-w1+h;
			v[j+3] = pos+w1+h;
			
			// Chooses one cell of a 2 by 4 atlas, with u offset 0 or 0.5 and v offset 0, 0.25, 0.5
			// or 0.75.
			Vector2 w2 = new Vector2( Random.Range(0,2)*1f/2f, Random.Range(0,4)*1f/4f );
			u[j+3] = w2 + new Vector2( 1f/2f, 1f/4f );
			u[j] = w2;
			u[j+1] = w2 + new Vector2( 1f/2f, 0f );
			u[j+2] = w2 + new Vector2( 0f, 1f/4f );
			
			c[j] = new Color(1f, 0.5f, 1f, 1f);
			c[j+1] = new Color(0.7f, 0.5f, 0f, 0f);
			c[j+2] = new Color(0.9f, 0f, 0.5f, 0.65f);
			c[j+3] = new Color(0.9f, 1f, 0.5f, 0.65f);
			
			int k = i*6;
			// Two triangles per quad: (0,3,1) and (0,2,3).
			t[k] 	 = j+0; 
			t[k+1] = j+3;
			t[k+2] = j+1;
			t[k+3] = j+0;
			t[k+4] = j+2;
			t[k+5] = j+3;
		}
		
		// ---------------------------------------- set mesh
		
		mesh = GetComponent<MeshFilter>().mesh;
		if (mesh == null)
			mesh = new Mesh();
		
		GetComponent<MeshFilter>().mesh = null;
		mesh.Clear();
		
		mesh.vertices = v;
		mesh.triangles = t;
		mesh.uv = u;
		mesh.colors = c;
		
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		
		GetComponent<MeshFilter>().mesh = mesh;
	}
}
