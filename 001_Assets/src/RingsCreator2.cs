/*
 * Same ring builder as RingsCreator, and it can also run at Start. It fills UV channel 1 with a
 * planar mapping centred on (0.5, 0.5) and rotated by shadowAngle degrees. Allocate fixes the
 * topology once. Each Init call recomputes the positions and the channel 1 coordinates.
 */
using Unity.Mathematics;
using UnityEngine;
using System.Collections.Generic;

[ExecuteAlways]
public class RingsCreator2:MonoBehaviour {
	public float innerRadius = 1.5f;
	public float outerRadius = 2;
	public int segments = 256;
	public int gap = 0;
	public bool buildOnStart = false;
	public int scaleUV2ToRadius = -1;
	public float shadowAngle = 0;
	public bool buildNow = false;
	public Texture2D hmap;

	List<Vector3> vertices;
	List<Vector2> uv2;
	int allocatedSegments = 0;
	float radiusMultiply;

	MeshCollider meshCollider;
	MeshFilter mf;
	Mesh mesh;

	void Start() {
		if( buildOnStart )Init();
	}

	void Allocate() {
		if( allocatedSegments != 0 ) {
			if( segments != allocatedSegments ) {
				Debug.LogError( string.Format( "Cannot allocate new segments {0}, current is {1}", segments, allocatedSegments ), gameObject );
			}
			return;
		}
		vertices = new List<Vector3>( segments*2 );
		// uv2 is only sized here with zero entries; it is written to the mesh by Init.
		uv2 = new List<Vector2>( segments*2 );
		var uv = new Vector2[segments*2];
		var faces = new int[segments*3*2];
		int i;
		for( i = 0;i<vertices.Capacity;i++ )vertices.Add(new Vector3());
		for( i = 0;i<uv2.Capacity;i++ )uv2.Add(new Vector2());
		for( i = 0;i<uv.Length;i=i+2 ) {
			uv[i] = new Vector2(0,1);
			uv[i+1] = new Vector2(0,0);
		}
		i = 0;
		// Quad i joins segment i to i+1 with wraparound; with a gap the last two quads are left as
		// zero entries.
		while( i < segments-(gap>0?2:0) ) {
			int k = i*6;
			int l = i*2;
			faces[k] = l;
			faces[k+1] = l+1;
			faces[k+2] = (l+2)%(segments*2);
			faces[k+3] = (l+2)%(segments*2);
			faces[k+4] = l+1;
			faces[k+5] = (l+3)%(segments*2);
			i++;
		}
		allocatedSegments = segments;

		mf = GetComponent<MeshFilter>();
		if( mf == null ) {
			Debug.LogError( "MeshFilter not found!", gameObject );
		}
		mesh = new Mesh();
		mesh.SetVertices( vertices );
		mesh.triangles = faces;
		mesh.uv = uv;
		mesh.RecalculateNormals();
		mf.sharedMesh = mesh;
	}


	public void Init( int a, int b ) {
		innerRadius = a*0.1f;
		outerRadius = b*0.1f;
		Init();
	}

	public void Init( float a ) {
		shadowAngle = a;
		Init();
	}

	public void Init() {
		Allocate();

		radiusMultiply = outerRadius/innerRadius;
		// uv2rat pulls each inner point toward the centre by the ratio inner/outer.
		var uv2rat = innerRadius/outerRadius;
		float tmp = 1;
		// By default the outer edge maps onto a circle of radius 0.5, touching the edges of the
		// 0..1 square. A positive scaleUV2ToRadius shrinks this: outer 2 with scale 4 gives 0.25.
		if( scaleUV2ToRadius > 0 ) {
			tmp = outerRadius/scaleUV2ToRadius;	
		}
		tmp *= 0.5f;
		Vector3 v;
		Vector2 v2;
		for( int i = 0;i<segments;i++ ) {
			float angle = i*3.14159265359f*2/(segments+gap);
			v.y = 0;
			math.sincos(angle, out v.x, out v.z);
			v.x *= innerRadius;
			v.z *= innerRadius;

			vertices[i*2] = v;
			v.x *= radiusMultiply;
			v.z *= radiusMultiply;

			vertices[i*2+1] = v;


			// For example, with inner 1.5, outer 2, angle 0 and shadowAngle 0, the outer point is
			// (0.5, 1.0). The inner point is (0, 0.5) × 0.75 + 0.5, which is (0.5, 0.875).
			math.sincos(angle + shadowAngle*3.14159265359f/180, out v2.x, out v2.y);

			v2.x *= tmp;
			v2.y *= tmp;
			v2.x+=0.5f;
			v2.y+=0.5f;
			uv2[i*2+1] = v2;
			v2.x-=0.5f;
			v2.y-=0.5f;
			v2.x*=uv2rat;
			v2.y*=uv2rat;
			v2.x+=0.5f;
			v2.y+=0.5f;
			uv2[i*2] = v2;
		}
		mesh.SetVertices( vertices );
		mesh.SetUVs( 1, uv2 );
		mesh.bounds = new Bounds( Vector3.zero, new Vector3( outerRadius*2, 0, outerRadius*2 ) );
	}

	public void Update() {
		if( buildNow ) {
			Init();
			buildNow = false;
		}
	}

	void OnDestroy() {
		if( mesh!=null )Destroy(mesh);
		if( vertices != null ) {
			vertices.Clear();
			vertices = null;
		}
		if( uv2 != null ) {
			uv2.Clear();
			uv2 = null;
		}
	}

	public void UpdateMeshCollider() {
		if( meshCollider == null )meshCollider = GetComponent<MeshCollider>();
		meshCollider.sharedMesh = mesh;
	}
}
