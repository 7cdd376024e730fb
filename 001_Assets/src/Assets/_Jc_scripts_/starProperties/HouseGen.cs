/*
 * Builds a house mesh along a path of corner transforms. Each pair of neighbouring points becomes
 * one segment with a front wall, two roof slopes and a back wall, and the first and last points
 * get end caps. Start can randomize the sizes and the per-segment textures and colours. Init then
 * orients the points, widens interior corners into mitres, fills the vertex, UV, colour and index
 * arrays and passes them to UpdateMesh. W and H reach the geometry through the points' localScale,
 * so Randomize must run before Init. A few frames later GenerateShadows feeds positions along the
 * path to Lightmap.
 */
using UnityEngine;
using System.Collections;

public class HouseGen : MonoBehaviour {
	/// <summary>
	/// How far the ridge ends are pulled inward from the end points. With 0 the end caps are
	/// vertical gables textured as wall; with any other value each end triangle becomes a sloped
	/// roof face.
	/// </summary>
	public float roofOffsetZ;

	public int sideTex;
	public int[] wallTex;

	public int[] roofTex;
	public Color[] roofColor;

	public bool randomizeOnStart = true;
	public int W = 10, H = 10;
	public int roofH = 3;

	public bool createTangent;

	/// <summary>
	/// Path corners. Init overwrites their height, scale and rotation, and builds nothing with
	/// fewer than two.
	/// </summary>
	public Transform[] points;

	private Vector3[] vertices;
	private Vector2[] uv;
	private Color[] colors;
	private int[] triangles;
	private int vert;
	private Mesh mesh;

	/// <summary>
	/// End-cap indices: two triangles for the wall quad (vertices 0-3) and one for the apex
	/// triangle (5, 6, 4). The L table reverses the winding because the last cap faces the other
	/// way.
	/// </summary>
	public static int[] sideTrianglesR = new int[] {
		0, 1, 2,
		1, 3, 2,
		5, 6, 4
	};
	
	public static int[] sideTrianglesL = new int[] {
		0, 2, 1,
		1, 2, 3,
		5, 4, 6
	};

	public static int[] sideTriangles = new int[] {
		0, 2, 1,
		1, 2, 3
	};

	public static Vector2[] uvWall = new Vector2[] {
		new Vector2(	0,	0),
		new Vector2(	0.5f,	0),
		new Vector2(	0,	0.125f),
		new Vector2(	0.5f,	0.125f),
		new Vector2(	0,	0.21875f),
		new Vector2(	0.5f,	0.21875f),
		new Vector2(	0,	0.3125f),
		new Vector2(	0.5f,	0.3125f),
		new Vector2(	0,	0.40625f),
		new Vector2(	0.5f,	0.40625f),
		new Vector2(	0,	0.5f),
		new Vector2(	0.5f,	0.5f),
	};

	public static int[] mul = new int[] {
		4, 4, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3
	};

	/// <summary>
	/// Roof tints. Alpha is the lerp factor toward white for the ridge, so (1, 1, 0.5, 0.5) gives a
	/// ridge of (1, 1, 0.75, 0.75).
	/// </summary>
	public static Color[] colorsT = new Color[] {
		new Color(0.8f, 1, 1, 0.8f),
		new Color(1, 1, 0.5f, 0.5f),
		new Color(1, 0.8f, 0.5f, 1),
		new Color(0.5f, 0.8f, 0.9f, 1),
		new Color(1, 0.5f, 0.3f, 1),
		new Color(1, 0.6f, 0.3f, 1),
		new Color(1, 0.4f, 0.3f, 1),
	};

	public IEnumerator Start() {
		yield return null;
		if (randomizeOnStart) {
			Randomize();
		}
		Init();
		yield return null;
		yield return null;
		yield return null;
		GenerateShadows();
	}

	public void Randomize() {
		// Integer Range excludes its max, so H is 8..17. W grows a little with H: H = 16 gives 8 +
		// 2 + 0..3, so W is 10..13.
		H = Random.Range(8, 18);
		W = 8 + H / 8 + Random.Range(0, 4);

		// The float overload includes its upper bound, so the cast gives 2 or 3, and 4 only for an
		// exact 4.
		roofH = (int) Random.Range(2, 4f);
		roofOffsetZ = Random.Range(0, 2) * 3;

		sideTex = Random.Range(0, 4);

		// Sized per point, but Init reads only the entries for segments, indices 0..pointCount -
		// 2.
		int pointCount = points.Length;
		wallTex = new int[pointCount];
		roofTex = new int[pointCount];
		roofColor = new Color[pointCount];
		for (int i = 0; i < pointCount; i++) {
			wallTex[i] = Random.Range(0, 12);
			roofTex[i] = Random.Range(0, 5);
			roofColor[i] = colorsT[Random.Range(0, colorsT.Length)];
		}
	}
	
	/// <summary>
	/// Keeps houses short: H is 8 or 9, so H / 8 is 1 and W is 9..12.
	/// </summary>
	public void RandomizeLow() {
		Randomize();
		H = Random.Range(8, 10);
		W = 8 + H / 8 + Random.Range(0, 4);
	}

	public void Init() {
		int pointCount = points.Length;
		if (pointCount < 2) return;
		Color emissionC = Color.Lerp(roofColor[0], Color.white, roofColor[0].a);
		
		// Width goes in x and wall height in y; the geometry below reads both back from each
		// point's localScale.
		Vector3 size = new Vector3(W, H, 1);
		int i = 0;
		for (i = 0; i < points.Length; i++) {
			Vector3 position = points[i].localPosition;
			position.y = 0;
			points[i].localPosition = position;
			points[i].localScale = size;
		}
		// Outside the base the marker objects are deactivated, but their transforms are still used
		// below.
		if (!Player.IsInBase()) {
			for (i = 0; i < points.Length; i++) {
				points[i].gameObject.SetActive(false);
			}
		}
		
		// After the 180 degree turn on the last point, forward on both end points runs from the
		// start of the path toward its end.
		points[0].LookAt(points[1]);
		points[pointCount - 1].LookAt(points[pointCount - 2]);
		points[pointCount - 1].Rotate(0, 180, 0);
		
		// a is the yaw toward the next point and b the yaw continuing on from the previous one;
		// the point turns to their average. Dividing x by cos(op) keeps the wall depth at the
		// bend. Example: a = 90 and b = 0 give a yaw of 45 and op = 45, so a width of 10 becomes
		// about 14.14.
		for (i = 1; i < pointCount - 1; i++) {
			points[i].LookAt(points[i + 1]);
			float a = points[i].localEulerAngles.y;
			points[i].LookAt(points[i - 1]);
			float b = points[i].localEulerAngles.y + 180;
			Vector3 angle = points[i].localEulerAngles;
			angle.y = (a + b) / 2;
			points[i].localEulerAngles = angle;
			float op = a - angle.y;
			Vector3 scale = points[i].localScale;
			scale.x *= 1 / Mathf.Cos(op * Mathf.PI / 180);
			points[i].localScale = scale;
		}
		
		// ARRAYS
		int numVerts = 14 + (pointCount - 1) * 16;
		int numTri = 6 + (pointCount - 1) * 8;
		
		vertices = new Vector3[numVerts];			
		uv = new Vector2[numVerts];
		colors = new Color[numVerts];
		triangles = new int[numTri * 3];
		
		for (i = 0; i < numVerts; i++) {
			colors[i] = new Color(1, 1, 1, 1);
		}

		// ROGOZE R
		int vertNum = 0;
		int triNum = 0;

		// T
		int index = 0;
		// Roof row is 11/16 plus roofTex sixteenths, so roofTex 0..4 spans 0.6875 to 0.9375.
		float ytop = 11 / 16f + roofTex[0] * 1f / 16;
		Transform trans = points[index];
		// 0-3 make the end wall, running from the point to -right times the width. Vertex 4 is the
		// apex: raised by roofH, centred across the width and moved inward by roofOffsetZ.
		// Vertices 5 and 6 repeat the wall top so the apex triangle can carry its own UVs and
		// colours.
		vertices[vertNum + 0] = trans.localPosition;
		vertices[vertNum + 1] = trans.localPosition - trans.right * trans.localScale.x;
		vertices[vertNum + 2] = vertices[vertNum + 0] + Vector3.up * trans.localScale.y;
		vertices[vertNum + 3] = vertices[vertNum + 1] + Vector3.up * trans.localScale.y;
		vertices[vertNum + 4] = trans.localPosition + Vector3.up * (trans.localScale.y + roofH) - trans.right * 0.5f * trans.localScale.x + roofOffsetZ * trans.forward;
		vertices[vertNum + 5] = vertices[vertNum + 2];
		vertices[vertNum + 6] = vertices[vertNum + 3];
		
		uv[vertNum + 0] = new Vector2(sideTex * 0.25f, 0.5f + 0.09375f);
		uv[vertNum + 1] = uv[vertNum + 0] + new Vector2(0.25f, 0);
		uv[vertNum + 2] = uv[vertNum + 0] + new Vector2(0, 0.09375f);
		uv[vertNum + 3] = uv[vertNum + 0] + new Vector2(0.25f, 0.09375f);
		// With no offset the apex triangle lies in the wall plane and continues the side texture.
		// Otherwise it uses the roof row and colours.
		if (roofOffsetZ == 0) {
			uv[vertNum + 0] = new Vector2(sideTex * 0.25f, 0.5f + 0.09375f);
			uv[vertNum + 1] = uv[vertNum + 0] + new Vector2(0.25f, 0);
			uv[vertNum + 2] = uv[vertNum + 0] + new Vector2(0, 0.09375f);
			uv[vertNum + 3] = uv[vertNum + 0] + new Vector2(0.25f, 0.09375f);
			uv[vertNum + 4] = uv[vertNum + 2] + new Vector2(0.125f, -1f / 64);
			uv[vertNum + 5] = uv[vertNum + 2];
			uv[vertNum + 6] = uv[vertNum + 3];
		} else {
			uv[vertNum + 4] = new Vector2(0.165f, ytop + 1f / 16);
			uv[vertNum + 5] = new Vector2(0.33f, ytop);
			uv[vertNum + 6] = new Vector2(0, ytop);
			colors[vertNum + 4] = emissionC;
			colors[vertNum + 6] = roofColor[0];
			colors[vertNum + 5] = roofColor[0];
		}
		
		for (i = 0; i < 9; i++) {
			triangles[i] = sideTrianglesR[i];
		}

		// roge L
		vertNum = 7;
		triNum = 9;

		// T
		index = pointCount - 1;
		// The last cap follows the last segment, index pointCount - 2, because there is one roof
		// per segment.
		ytop = 11 / 16f + roofTex[pointCount - 2] * 1f / 16;
		emissionC = Color.Lerp(roofColor[pointCount - 2], Color.white, roofColor[pointCount - 2].a);
		trans = points[index];
		vertices[vertNum + 0] = trans.localPosition;
		vertices[vertNum + 1] = trans.localPosition - trans.right * trans.localScale.x;
		vertices[vertNum + 2] = vertices[vertNum + 0] + Vector3.up * trans.localScale.y;
		vertices[vertNum + 3] = vertices[vertNum + 1] + Vector3.up * trans.localScale.y;
		vertices[vertNum + 4] = trans.localPosition + Vector3.up * (trans.localScale.y + roofH) - trans.right * 0.5f * trans.localScale.x - roofOffsetZ * trans.forward;
		vertices[vertNum + 5] = vertices[vertNum + 2];
		vertices[vertNum + 6] = vertices[vertNum + 3];
		
		uv[vertNum + 0] = new Vector2(sideTex * 0.25f, 0.5f + 0.09375f);
		uv[vertNum + 1] = uv[vertNum + 0] + new Vector2(0.25f, 0);
		uv[vertNum + 2] = uv[vertNum + 0] + new Vector2(0, 0.09375f);
		uv[vertNum + 3] = uv[vertNum + 0] + new Vector2(0.25f, 0.09375f);
		if (roofOffsetZ == 0) {
			uv[vertNum + 4] = uv[vertNum + 2] + new Vector2(0.125f, -1f / 64);
			uv[vertNum + 5] = uv[vertNum + 2];
			uv[vertNum + 6] = uv[vertNum + 3];
		} else {
			uv[vertNum + 4] = new Vector2(0.165f, ytop + 1f / 16);
			uv[vertNum + 5] = new Vector2(0.33f, ytop);
			uv[vertNum + 6] = new Vector2(0, ytop);
			colors[vertNum + 4] = emissionC;
			colors[vertNum + 6] = roofColor[pointCount - 2];
			colors[vertNum + 5] = roofColor[pointCount - 2];
		}
		
		for (i = 0; i < 9; i++) {
			triangles[triNum + i] = vertNum + sideTrianglesL[i];
		}
		vertNum += 7;
		triNum += 9;

		index = 0;
		// Segment vertices: 0-3 front wall, 4-7 front slope from eave to ridge, 8-11 back slope
		// from ridge to back eave, 12-15 back wall. The back lies at -right times the width.
		for (; index < pointCount - 1; index++) {
			// roofColor
			emissionC = Color.Lerp(roofColor[index], Color.white, roofColor[index].a);
			Vector3 cornerL = Vector3.zero, cornerR = Vector3.zero;
			trans = points[index];
			// Only the outer ridge ends move inward, meeting the apexes of the end caps.
			if (index == 0) 	cornerL = trans.forward * roofOffsetZ;

			Vector3 t0 = trans.localPosition;
			Vector3 r0 = trans.right * trans.localScale.x;
			Vector3 u0 = Vector3.up * trans.localScale.y;
			
			trans = points[index + 1];
			if (index == pointCount - 2)  cornerR = -trans.forward * roofOffsetZ;

			Vector3 t1 = trans.localPosition;
			Vector3 r1 = trans.right * trans.localScale.x;
			Vector3 u1 = Vector3.up * trans.localScale.y;

			Vector3 u2 = Vector3.up * roofH;
		
			// Wall

			vertices[vertNum + 0] = t0;
			vertices[vertNum + 1] = t1;
			vertices[vertNum + 2] = t0 + u0;
			vertices[vertNum + 3] = t1 + u1;
			
			// Roof
			
			vertices[vertNum + 4] = vertices[vertNum + 2];
			vertices[vertNum + 5] = vertices[vertNum + 3];
			vertices[vertNum + 6] = t0 + u0 + u2 - r0 * 0.5f + cornerL;
			vertices[vertNum + 7] = t1 + u1 + u2 - r1 * 0.5f + cornerR;
			
			vertices[vertNum + 8] = vertices[vertNum + 6];
			vertices[vertNum + 9] = vertices[vertNum + 7];
			vertices[vertNum + 10] = t0 - r0 + u0;
			vertices[vertNum + 11] = t1 - r1 + u1;

			vertices[vertNum + 12] = vertices[vertNum + 10];
			vertices[vertNum + 13] = vertices[vertNum + 11];
			vertices[vertNum + 14] = t0 - r0;
			vertices[vertNum + 15] = t1 - r1;
			
			// Color
			colors[vertNum + 4] = roofColor[index];
			colors[vertNum + 5] = roofColor[index];
			colors[vertNum + 10] = roofColor[index];
			colors[vertNum + 11] = roofColor[index];
			colors[vertNum + 6] = emissionC;
			colors[vertNum + 7] = emissionC;
			colors[vertNum + 8] = emissionC;
			colors[vertNum + 9] = emissionC;
			
			// UV
			// Roof
			
			ytop = 11 / 16f + roofTex[index] * 1f / 16;
			
			float ysize = 1f / 16;
			float xtop = 0;

			// The roof u span is a quarter per 5 units of wall length, with a minimum of one step.
			// A 23-unit wall gives w = 4 and a span of 1.
			int w = (int) ((vertices[vertNum + 0] - vertices[vertNum + 1]).magnitude / 5);
			if (w < 1) w = 1;
			float roofWidth = w * 1f / 4; 

			w = (int) ((vertices[vertNum + 5] - vertices[vertNum + 4]).magnitude / 5);
			if (w < 1) w = 1;
			// l2 and l3 shift the ridge u values. A ground point half the width perpendicular from
			// each eave end is compared with the ridge end, and the distance over 20 becomes the
			// shift.
			Vector3 T0 = vertices[vertNum + 5] - vertices[vertNum + 4];
			T0 = RotateL(T0);
			Vector3 T = vertices[vertNum + 6];
			T.y = 0;
			T0 = vertices[vertNum + 4] + T0.normalized * 0.5f * W;
			T0.y = 0;
			float l2 = (T0 - T).magnitude / 20;

			T = vertices[vertNum + 7];
			T.y = 0;
			T0 = T0 - vertices[vertNum + 4] + vertices[vertNum + 5];
			T0.y = 0;
			float l3 = - (T0 - T).magnitude / 20;
			
			uv[vertNum + 4] = new Vector2(0, ytop);
			uv[vertNum + 5] = new Vector2(roofWidth, ytop);
			uv[vertNum + 6] = new Vector2(l2, ytop + ysize);
			uv[vertNum + 7] = new Vector2(roofWidth + l3, ytop + ysize);
			
			// Back-eave u values take the ridge shifts doubled, except that the first segment
			// keeps its start and a later last segment keeps its end.
			if (index == 0) {
				uv[vertNum + 10] = uv[vertNum + 4];
				uv[vertNum + 11] = uv[vertNum + 5] + new Vector2(l3 * 2, 0);
			} else {
				uv[vertNum + 10] = uv[vertNum + 4] + new Vector2(l2 * 2, 0);
				if (index == pointCount - 2) uv[vertNum + 11] = uv[vertNum + 5];
				else uv[vertNum + 11] = uv[vertNum + 5] + new Vector2(l3 * 2, 0);
			}
			
			uv[vertNum + 9] = uv[vertNum + 7];
			uv[vertNum + 8] = uv[vertNum + 6];
			
			// Wall
			
			xtop = 0;
			// Odd wallTex uses the right half. Values 0 and 1 use the 1/8-high bottom row; higher
			// values pick 3/32-high rows in pairs. For example, 7 gives column 0.5 and row 1/8 + 2
			// * 3/32 = 0.3125.
			if (wallTex[index] % 2 == 1) xtop = 0.5f;
			roofWidth = 0.5f;
			
			w = (int) ((vertices[vertNum + 0] - vertices[vertNum + 1]).magnitude / 5);
			if (w < 1) w = 1;
			roofWidth = w * 1f / 8; 
			
			
			if (wallTex[index] < 2) {
				ytop = 0;
				ysize = 1f / 8;
			} else {
				ytop = 1f / 8 + 3f / 32 * ((wallTex[index] - 2) / 2);
				ysize = 3f / 32;
			}
			
			uv[vertNum + 0] = new Vector2(xtop, ytop);
			uv[vertNum + 1] = new Vector2(xtop + roofWidth, ytop);
			uv[vertNum + 2] = new Vector2(xtop, ytop + ysize);
			uv[vertNum + 3] = new Vector2(xtop + roofWidth, ytop + ysize);
			//FReversed	
			
			xtop = 0;
			// The back wall always uses the first 3/32 row in the left column, with 14-15 at the
			// bottom.
			ytop = 1f / 8;
			ysize = 3f / 32;
			
			w = (int) ((vertices[vertNum + 14] - vertices[vertNum + 15]).magnitude / 5);
			if (w < 1) w = 1;
			roofWidth = w * 1f / 8; 
			
			
			uv[vertNum + 14] = new Vector2(xtop, ytop);
			uv[vertNum + 15] = new Vector2(xtop + roofWidth, ytop);
			uv[vertNum + 12] = new Vector2(xtop, ytop + ysize);
			uv[vertNum + 13] = new Vector2(xtop + roofWidth, ytop + ysize);

			// i / 6 picks one of the four quads and adds 4 to its vertex offset.
			for (i = 0; i < 24; i++) {
				triangles[triNum + i] = vertNum + sideTriangles[i % 6] + (i / 6) * 4;
			}
			vertNum += 16;
			triNum += 24;
		}

		// The mesh already holds the sizes, so the markers return to a uniform scale. Init sets W
		// and H again before any rebuild.
		for (i = 0; i < points.Length; i++) {
			points[i].localScale = new Vector3(3, 3, 3);
		}
		
		UpdateMesh();
	}

	public void GenerateShadows() {
		// Samples each segment in world space, from its start toward its end, in steps of 0.1.
		for (int i = 0; i < points.Length - 1; i++) {
			for (float t = 0; t < 1; t += 0.1f) {
				Lightmap.AddShadowHouse(points[i].position * (1 - t) + points[i + 1].position * t);
			}
		}
	}

	private void UpdateMesh () {
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null) {
			Debug.LogError("MeshFilter not found!");
			return;
		}
		// A new Mesh is assigned and read back as sharedMesh, so the mesh filled below is the one
		// on the filter.
		filter.mesh = new Mesh();
		mesh = filter.sharedMesh;
		mesh.Clear();
		
		// Vertices go in before triangles so every index is in range. Normals are computed before
		// the tangent pass, which reads them.
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.colors = colors;
		
		mesh.triangles = triangles;
		
		mesh.RecalculateNormals ();
		mesh.RecalculateBounds ();
		
		if (createTangent) {
			gameObject.SendMessage("CreateTangent", mesh);
		}
	}

	/// <summary>
	/// Turns v 90 degrees about Y: (x, z) becomes (-z, x), so (1, 0, 0) becomes (0, 0, 1).
	/// </summary>
	Vector3 RotateL (Vector3 v) {
		float a = v.x;
		v.x = -v.z;
		v.z = a;
		return v;
	}
}
