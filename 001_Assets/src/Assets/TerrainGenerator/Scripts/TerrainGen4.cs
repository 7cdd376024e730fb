using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Builds a terrain mesh over a 16000-unit square centred on the origin. A 10x10 grid is refined by
/// splitting edges where the height map strays from linear interpolation, then sorted into land,
/// shore and water submeshes.
/// </summary>
public class TerrainGen4 : MonoBehaviour
{
	public int trianglesCount;
	public Texture2D hmap;
	public Texture2D[] hmaps;
	public Vector3 scale;
	public bool removeWater;
	public int vIndex;
	public int tIndex;
	public static int maxH;
	private Vector3[] vertices;
	private float[] verticesY;
	private Vector2[] uv;
	private Color[] colors;
	private int[] triangles;
	private int vert;
	public float rockOnSlope = 0.96f;

	[HideInInspector]
	public Mesh mesh;

	private int[] trianglesS;
	private int[] trianglesG;
	private Vector3[] vr;
	private int[] tr;
	private int iterations;

	private int initialGrid = 10;
	private bool flip = true;

	private float error = 3;
	private float minDistance = 100;
	public float errorPercent = 3;

	public IEnumerator Start()
	{
		// Init runs one frame later, after every Start of the first frame.
		yield return null;
		Init();
	}

	public void GenerateRockOnSlopesAndPlantTrees()
	{
		float TreesGrassThreshold = 0.2f;

		Vector3[] normals = null;

		normals = mesh.normals;
		// Overrides the inspector value on every call.
		rockOnSlope = 0.82f;

		for ( int i = 0; i < vIndex; i++ )
		{
			// Only vertices above the shore line
			if ( vertices[i].y > 10.0f )
			{
				colors[i].g = UnityEngine.Random.Range( 0.4f, 1.0f );

				// Too steep slope: rock
				if ( normals[i].y < rockOnSlope )
				{
					colors[i].g = 1.0f;
					colors[i].r = 1.0f;
					colors[i].b = 0.0f;
				}

				// Tree area
				else if ( colors[i].b > 0.3f )
				{
					colors[i].g = 1.0f;
					colors[i].b = 1.0f;
					colors[i].r = 0.0f;
				}

				// Otherwise only grass
				else
				{
					colors[i].b = 0.0f;
					colors[i].r = 0.0f;
				}
			}
		}

		int t1, t2, t3;
		t1 = 0;
		t2 = 0;
		t3 = 0;

		// Runs after the per-vertex pass, so a vertex shared by shore and land ends with the shore
		// colour.
		for ( int i = 0; i < trianglesS.Length; i += 3 )
		{
			t1 = trianglesS[i];
			t2 = trianglesS[i + 1];
			t3 = trianglesS[i + 2];

			colors[t1] = new Color( 0.0f, 0.3f, 0.0f, colors[t1].a );
			colors[t2] = new Color( 0.0f, 0.3f, 0.0f, colors[t2].a );
			colors[t3] = new Color( 0.0f, 0.3f, 0.0f, colors[t3].a );
		}

		// Tree placement reads the blue set in the first pass, so that pass must come first.
		if ( ForestGenerator.Exist() )
		{
			t1 = 0;
			t2 = 0;
			t3 = 0;
			for ( int i = 0; i < trianglesG.Length; i += 3 )
			{
				// Get vertices
				t1 = trianglesG[i];
				t2 = trianglesG[i + 1];
				t3 = trianglesG[i + 2];

				float th = TreesGrassThreshold; // blue is above the threshold

				// All of three vertices must be above the threshold
				if ( colors[t1].b > th && colors[t2].b > th && colors[t3].b > th )

					// Get the center of triangle and try to add trees
					ForestGenerator.AddTreesAroundPos( ( vertices[t1] + vertices[t2] + vertices[t3] ) / 3.0f, true );

				// Try to add from 1 to 2
				if ( colors[t1].b > th && colors[t2].b > th )

					ForestGenerator.AddTreesOnLine( vertices[t1], vertices[t2] );

				// Try to add from 1 to 3
				if ( colors[t1].b > th && colors[t3].b > th )

					ForestGenerator.AddTreesOnLine( vertices[t1], vertices[t3] );

				// Try to add from 3 to 2
				if ( colors[t3].b > th && colors[t2].b > th )

					ForestGenerator.AddTreesOnLine( vertices[t3], vertices[t2] );
			}
		}
		else
		{
			// if no forest - clear grass image
			Lightmap.Clear();
			Lightmap.Apply();
		}

		mesh.colors = colors;

		mesh.vertices = vertices;

		// Restore the normals
		mesh.normals = normals;
	}

	public void Init()
	{
		// With no hmaps the inspector hmap is kept.
		if ( hmaps.Length > 0 )
			hmap = hmaps[UnityEngine.Random.Range( 0, hmaps.Length )];

		// Reset the max height of terrain
		maxH = 0;

		// maxH is static, so the reset above clears it for all instances.
		GenNewMesh();
		UpdateMeshCollider();
	}

	private void UpdateMesh()
	{
		// Get MeshFilter
		MeshFilter mf = GetComponent<MeshFilter>();
		if ( mf == null )
		{
			Debug.LogError( "MeshFilter not found!" );
			return;
		}

		mf.mesh = new Mesh();

		this.mesh = mf.sharedMesh;
		this.mesh.Clear();

		this.mesh.vertices = vertices;
		this.mesh.uv = uv;
		this.mesh.triangles = triangles;
		this.mesh.RecalculateNormals();

		// Any bucket may get every triangle, so each gets full length and is trimmed below.
		int[] trianglesG1 = new int[this.triangles.Length];
		int[] trianglesS1 = new int[this.triangles.Length];
		int[] trianglesD = new int[this.triangles.Length];

		int g = 0;
		int s = 0;
		int d = 0;

		int i;

		// Sort all triangles:
		// - any vertex under 0.1f: lower all three vertices by half
		// - all vertices under 0.1f: water triangles
		// - all vertices above 10: land above the shore
		// - the rest: shore
		for ( i = 0; i < triangles.Length; i += 3 )
		{
			// Get three vertices of a triangle
			int t1 = triangles[i];
			int t2 = triangles[i + 1];
			int t3 = triangles[i + 2];

			// Tests vr, which keeps negative heights, while vertices are clamped to 0. A vertex is
			// halved once per qualifying triangle, so one shared by three ends at 1/8.
			if ( ( vr[t1].y < 0.1f ) || ( vr[t2].y < 0.1f ) || ( vr[t3].y < 0.1f ) )
			{
				vertices[t1].y /= 2.0f;
				vertices[t2].y /= 2.0f;
				vertices[t3].y /= 2.0f;

				colors[t1].g = 1;
				colors[t2].g = 1;
				colors[t3].g = 1;
			}

			// Water triangles - all below 0.1f
			if ( vr[triangles[i]].y < 0.1f && vr[triangles[i + 1]].y < 0.1f && vr[triangles[i + 2]].y < 0.1f )
			{
				trianglesD[d] = triangles[i];
				trianglesD[d + 1] = triangles[i + 1];
				trianglesD[d + 2] = triangles[i + 2];
				d += 3;
			}
			// All above 10
			else if ( vr[triangles[i]].y > 10 && vr[triangles[i + 1]].y > 10 && vr[triangles[i + 2]].y > 10 )
			{
				trianglesG1[g] = triangles[i];
				trianglesG1[g + 1] = triangles[i + 1];
				trianglesG1[g + 2] = triangles[i + 2];
				g += 3;
			}
			// The rest
			else
			{
				trianglesS1[s] = triangles[i];
				trianglesS1[s + 1] = triangles[i + 1];
				trianglesS1[s + 2] = triangles[i + 2];
				s += 3;
			}
		}

		this.trianglesG = new int[g];
		for ( i = 0; i < g; i++ )
			this.trianglesG[i] = trianglesG1[i];

		int[] triangleSD = new int[d];
		for ( i = 0; i < d; i++ )
			triangleSD[i] = trianglesD[i];

		this.trianglesS = new int[s];
		for ( i = 0; i < s; i++ )
			this.trianglesS[i] = trianglesS1[i];

		this.mesh.colors = colors;

		// "Submesh" of a Mesh object represents the triangles connecting a subset of the vertices in the Mesh.
		this.mesh.subMeshCount = 3;

		// First part(0) is G
		this.mesh.SetTriangles( this.trianglesG, 0 );

		// Second part(1) is S
		this.mesh.SetTriangles( this.trianglesS, 1 );

		// Third part(2) is D, water
		this.mesh.SetTriangles( triangleSD, 2 );

		// Needs colors, trianglesS and trianglesG from above.
		GenerateRockOnSlopesAndPlantTrees();

		// Let other components build tangents for the mesh
		gameObject.SendMessage( "CreateTangent", this.mesh );
	}

	private void UpdateMeshCollider()
	{
		MeshCollider mc = GetComponent<MeshCollider>();
		if ( mc == null )
		{
			Debug.LogError( "MeshCollider not found!" );
			return;
		}

		mc.sharedMesh = mesh;
	}

	public void GenNewMesh()
	{
		// Generation stops once tIndex passes 60000, leaving room for what one BreakTriangles call
		// adds before that check.
		vr = new Vector3[64000];
		tr = new int[64000];

		int i;
		for ( i = 0; i < 64000; i += 3 )
			tr[i] = -1;

		// Init grid
		// Get resolution
		int size = 16000 / ( initialGrid - 1 );

		// Generate and set the vertices array and triangles array
		//////////////////////////////////////
		for ( i = 0; i < initialGrid * initialGrid; i++ )
		{
			// size is 16000/9 = 1777 in integer division, so the grid spans -8000 to 7993.
			vr[i] = new Vector3( -8000 + ( i % initialGrid ) * size, 0, -8000 + ( i / initialGrid ) * size );
			SetupVertex( i, false );
		}

		int tCount = 0;
		// 81 + 9 = 90. The check below skips the last column, giving 81 quads and 162 triangles.
		int breakCount = ( initialGrid - 1 ) * ( initialGrid - 1 ) + ( initialGrid - 1 );

		for ( i = 0; i < breakCount; i++ )
		{
			if ( ( i + 1 ) % initialGrid != 0 )
			{
				// Both triangles start with diagonal i, i+initialGrid+1 in opposite directions,
				// which is how FindConnectedTriangle pairs them.
				tr[tCount] = i;
				tr[tCount + 1] = i + initialGrid + 1;
				tr[tCount + 2] = i + 1;

				tr[tCount + 3] = i + initialGrid + 1;
				tr[tCount + 4] = i;
				tr[tCount + 5] = i + initialGrid;

				tCount += 6;
			}
		}
		//////////////////////////////////////

		vIndex = initialGrid * initialGrid;
		tIndex = tCount;     // Set the triangles index with the real count

		// A pass covers only triangles present at its start. Appended ones wait for the next pass.
		int t = -3;       //processed triangle index
		int tCount0 = tIndex;     //initial triangle count
		int j = 0;

		// Break triangles until a full pass breaks none or the triangle limit is reached
		while ( true )
		{
			t += 3;

			if ( t >= tCount0 )
			{
				// No triangle was broken in the last pass
				if ( j < 1 )
				{
					break;
				}
				tCount0 = tIndex;
				j = 0;
				t = 0;
			}

			// Generate new vertex
			vr[vIndex] = FindNewVertex( t );
			// vIndex advances only on a split, so a rejected candidate is overwritten. SetupVertex
			// leaves in error the gap between map height and interpolated height.
			SetupVertex( vIndex, false );

			CalculateData( vr[vIndex] );
			// CanBreakEdge reads error and minDistance, so both calls above must come first.
			if ( CanBreakEdge( t ) )
			{
				iterations = 0;
				BreakTriangles( t );    //breaks the triangle and its neighbour with the new vertex
				if ( tIndex > 60000 )
					break;
				j++;
			}
		}

		this.vertices = new Vector3[vIndex];
		this.uv = new Vector2[vIndex];
		this.colors = new Color[vIndex];
		this.triangles = new int[tIndex];

		for ( i = 0; i < vIndex; i++ )
			SetupVertex( i, true );

		// Runs after vertices are filled, because FlipIfNeeded compares their heights.
		if ( flip )
		{
			int ti2;
			for ( t = 0; t < tIndex; t += 3 )
			{
				ti2 = FindConnectedTriangle( t );
				if ( ti2 >= 0 )
					FlipIfNeeded( t, ti2 );
			}
		}

		for ( t = 0; t < tIndex; t++ )
			triangles[t] = tr[t];

		trianglesCount = tIndex / 3;

		UpdateMesh();
	}

	// Generate land mesh, according to hmap
	public void SetupVertex( int i, bool full )
	{
		// hmap means height map, which represent the topography with degree of white color
		float u = 0.5f + ( vr[i].x / 16000 );
		// Maps -8000..8000 onto 0..1 of the texture.
		float v = 0.5f + ( vr[i].z / 16000 );

		// Get the pixel from height map according to terrain generator's position
		Color c = hmap.GetPixelBilinear( u, v );

		// Transform the pixel color into height number
		float h_m = Mathf.Min( c.r - 0.2f, 0 );
		// Red under 0.2 lowers by 150 per unit. Red 0 gives 20 - 30 = -10, clamped to -4.
		float h_p = Mathf.Max( c.r - 0.2f, 0 );

		int h;

		// A red byte of 51 with near-zero green and blue gives exactly 20.
		if ( (int)( c.r * 255 ) == 51 && c.g + c.b < 0.01f )
		{
			h = 20;
		}
		else
			h = (int)Mathf.Clamp( 20 + ( ( h_m ) * 150 ) + ( h_p ) * scale.x + c.g * scale.y + c.b * scale.z, -4, 700 );

		// Update the max height
		maxH = Mathf.Max( maxH, h );

		// maxH is taken before this adjustment and removeWater.
		h = (int)TownGenerator.GetH( vr[i], h );

		if ( removeWater )
		{
			h = Mathf.Max( h, 0 ) + 20;
		}

		// Read by CanBreakEdge. vr[i].y still holds the interpolated height here.
		error = Mathf.Abs( h - vr[i].y );

		if ( !full )
		{
			vr[i].y = h;
			return;
		}

		// Colour alpha is (h+4)/20 capped at 1: -4 gives 0, 6 gives 0.5, 16 and up give 1.
		float alpha = c.a;
		if ( h < 5 )
		{
			alpha = 0;
		}

		// Generate vertices data (position, color, uv)
		this.colors[i] = new Color( 0, 0, alpha, Mathf.Min( ( h + 4 ) / 20.0f, 1 ) );
		this.vertices[i] = vr[i];
		this.vertices[i].y = Mathf.Max( h, 0 );
		// Repeats the UV 15.4 times across 16000 units.
		this.uv[i] = new Vector2( vr[i].x, vr[i].z ) * 15.4f / 16000;
	}

	/// <summary>
	/// t2 must share t's first edge reversed, so tr[t2+2] is opposite. Keeps the diagonal with the
	/// smaller height difference. Flipped triangles still start with a shared reversed edge.
	/// </summary>
	public void FlipIfNeeded( int t, int t2 )
	{
		// Get the global index of triangle t and t2
		int i0 = tr[t];
		int i1 = tr[t + 1];
		int i2 = tr[t + 2];
		int i20 = tr[t2 + 2];

		float d1 = Mathf.Abs( vertices[i0].y - vertices[i1].y );
		float d2 = Mathf.Abs( vertices[i2].y - vertices[i20].y );
		if ( d1 < d2 )
			return;

		// Flip the indexes between t and t2's triangles
		tr[t] = i2;
		tr[t + 1] = i20;
		tr[t + 2] = i1;
		tr[t2] = i20;
		tr[t2 + 1] = i2;
		tr[t2 + 2] = i0;
	}

	// Set the minimal edge length according to the distance from the center
	public void CalculateData( Vector3 v )
	{
		// Includes height. Under 3000 from the origin edges split down to 100, under 3500 to 200,
		// else 400.
		float dist = Mathf.Max( 0, v.magnitude - 2500 );
		if ( dist < 500 )
		{
			minDistance = 100;
			return;
		}
		if ( dist < 1000 )
		{
			minDistance = 200;
			return;
		}
		minDistance = 400;
	}

	public bool CanBreakEdge( int t )
	{
		// Only the first edge is tested and split.
		float edge = ( vr[tr[t]] - vr[tr[t + 1]] ).magnitude;
		int mult = 2;

		// If there is one vertex under 15 meters
		if ( vr[tr[t]].y < 15 || vr[tr[t + 1]].y < 15 || vr[tr[t + 2]].y < 15 )
		{
			// Near water the limits halve and the error field itself grows fivefold.
			mult = 1;
			error *= 5;
		}

		if ( edge < minDistance * mult )
		{
			return false;
		}
		if ( edge > 4 * ( minDistance * mult ) )
		{
			return true;
		}
		// Error 30 on an 800 edge is 3.75%, over the default 3.
		return ( error * 100 / edge ) > errorPercent;
	}

	/// <summary>
	/// Splits t and its neighbour across the first edge at the same vertex, so no vertex sits
	/// mid-edge of a neighbour.
	/// </summary>
	public void BreakTriangles( int t )
	{
		iterations++;
		// Past 20 nested calls only t is split.
		if ( iterations > 20 )
		{
			Debug.Log( "Iterations>20 at " + t + " / " + tIndex );
			BreakTriangle( t, vIndex );
			vIndex += 1;
			return;
		}
		int ti2 = FindConnectedTriangle( t );
		if ( ti2 >= 0 )
		{
			BreakTriangle( ti2, vIndex );
			BreakTriangle( t, vIndex );
			vIndex += 1;
			return;
		}
		// With no matching neighbour, a triangle having this edge elsewhere is split first at the
		// next slot, then the search repeats. vr[current] keeps the caller's midpoint.
		int current = vIndex;
		vIndex += 1;
		ti2 = FindAnyConnectedTriangle( t );

		if ( ti2 >= 0 )
		{
			vr[vIndex] = FindNewVertex( ti2 );
			SetupVertex( vIndex, false );
			BreakTriangles( ti2 );
			ti2 = FindConnectedTriangle( t );
		}
		if ( ti2 >= 0 )
			BreakTriangle( ti2, current );

		BreakTriangle( t, current );
	}

	public void BreakTriangle( int t, int vi )
	{
		// (a,b,c) split on a-b gives (c,a,vi) appended and (b,c,vi), keeping winding.
		tr[tIndex] = tr[t + 2];
		tr[tIndex + 1] = tr[t];
		tr[tIndex + 2] = vi;
		tIndex += 3;

		tr[t] = tr[t + 1];
		tr[t + 1] = tr[t + 2];
		tr[t + 2] = vi;
	}

	// Find the triangle sharing the first edge of triangle t
	public int FindConnectedTriangle( int t )
	{
		int i;

		for ( i = 0; i < tIndex; i += 3 )
		{
			// Same winding means a shared edge runs in opposite directions. This is a linear scan.
			if ( t != i && tr[t] == tr[i + 1] && tr[t + 1] == tr[i] )

				return i;
		}
		return -1;
	}

	// Find a triangle whose other edge has the same midpoint as the first edge of triangle t
	public int FindAnyConnectedTriangle( int t )
	{
		Vector3 p = ( vr[tr[t]] + vr[tr[t + 1]] ) * 0.5f;
		int i;

		for ( i = 0; i < tIndex; i += 3 )
		{
			if ( i != t )
			{
				// Vector3 == is approximate. Only edges b-c and a-c are checked.
				if ( ( vr[tr[i + 1]] + vr[tr[i + 2]] ) * 0.5f == p )
					return i;
				if ( ( vr[tr[i]] + vr[tr[i + 2]] ) * 0.5f == p )
					return i;
			}
		}
		return -1;
	}

	// Midpoint of the first edge of triangle t
	public Vector3 FindNewVertex( int t )
	{
		return ( vr[tr[t]] + vr[tr[t + 1]] ) / 2.0f;
	}
}
