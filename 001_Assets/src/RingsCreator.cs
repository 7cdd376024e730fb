/*
 * Builds a flat ring mesh in the XZ plane from one inner and one outer vertex per segment.
 * Allocate fixes the topology and UVs once per segments value. Init rebuilds only the vertex
 * positions from the radii. Because of ExecuteAlways, setting buildNow in the editor triggers one
 * rebuild from Update. ToggleVisible expects UpdateMeshCollider to have fetched the collider
 * first.
 */
using Unity.Mathematics;
using UnityEngine;
using System.Collections.Generic;

[ExecuteAlways]
public class RingsCreator:MonoBehaviour {
	public float innerRadius = 1.5f;
	public float outerRadius = 2;
	public int segments = 256;
	public int gap = 0;
	public bool buildNow = false;
	public Texture2D hmap;

	List<Vector3> vertices;
	int allocatedSegments = 0;
	float radiusMultiply;

	MeshCollider meshCollider;
	MeshRenderer renderer;
	MeshFilter mf;
	Mesh mesh;

	void Awake() {
		renderer = GetComponent<MeshRenderer>();
	}

	void Allocate() {
		// Topology is built once. A later change to segments only logs an error, and the mesh
		// keeps the first count.
		if( allocatedSegments != 0 ) {
			if( segments != allocatedSegments ) {
				Debug.LogError( string.Format( "Cannot allocate new segments {0}, current is {1}", segments, allocatedSegments ), gameObject );
			}
			return;
		}
		vertices = new List<Vector3>( segments*2 );
		var uv = new Vector2[segments*2];
		var faces = new int[segments*3*2];
		int i;
		for( i = 0;i<vertices.Capacity;i++ )vertices.Add(new Vector3());
		for( i = 0;i<uv.Length;i=i+2 ) {
			// Inner (even) vertices get v=1 and outer (odd) vertices get v=0; u is always 0.
			uv[i] = new Vector2(0,1);
			uv[i+1] = new Vector2(0,0);
		}
		i = 0;
		// Each segment i forms a quad with segment i+1, wrapping through the modulo. For example,
		// with 4 segments quad 3 uses 6,7,0 and 0,7,1. With a gap the last two quads are skipped
		// and their face entries stay 0, forming degenerate triangles.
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

	public void ToggleVisible( bool toggle ) {
		renderer.enabled = toggle;
		meshCollider.enabled = toggle;
	}


	public void Init( int a, int b ) {
		// Radii are given in tenths, so Init(15, 20) gives 1.5 and 2.
		innerRadius = a*0.1f;
		outerRadius = b*0.1f;
		Init();
	}

	public void Init() {
		Allocate();

		radiusMultiply = outerRadius/innerRadius;

		Vector3 v;
		for( int i = 0;i<segments;i++ ) {
			// The step is 2π/(segments+gap), so a gap leaves an open arc. math.sincos puts the
			// sine in x and the cosine in z, so segment 0 lies on +Z.
			float v2 = i*3.14159265359f*2/(segments+gap);
			v.y = 0;
			math.sincos(v2, out v.x, out v.z);
			v.x *= innerRadius;
			v.z *= innerRadius;

			vertices[i*2] = v;
			v.x *= radiusMultiply;
			v.z *= radiusMultiply;

			vertices[i*2+1] = v;
		}
		mesh.SetVertices( vertices );
		// The bounds are flat in Y and span the outer diameter.
		mesh.bounds = new Bounds( Vector3.zero, new Vector3( outerRadius*2, 0, outerRadius*2 ) );
	}

	public void Update() {
		if( buildNow ) {
			Init();
			buildNow = false;
		}
	}
	void OnDestroy() {
		// The mesh was created by Allocate, so it is destroyed here with the component.
		if( mesh!=null )Destroy(mesh);
		if( vertices != null ) {
			vertices.Clear();
			vertices = null;
		}
	}

	public void UpdateMeshCollider() {
		if( meshCollider == null )meshCollider = GetComponent<MeshCollider>();
		meshCollider.sharedMesh = mesh;
	}
}
