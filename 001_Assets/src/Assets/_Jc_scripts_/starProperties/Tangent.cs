/*
 * Computes per-vertex tangents for a mesh from its positions, UVs and normals. For each triangle
 * in every submesh, the directions in which u and v increase are added to its three vertices. Each
 * vertex's u direction is then made orthogonal to its normal and stored. Its w is set to -1 or 1
 * for the handedness given by the v direction. The mesh's normals are read, so they must exist
 * before the call.
 */
using UnityEngine;

public class Tangent : MonoBehaviour {
	public void CreateTangent(Mesh theMesh) {
		int vertexCount = theMesh.vertexCount;
		Vector3[] vertices = theMesh.vertices;
		Vector3[] normals = theMesh.normals;
		Vector2[] texcoords = theMesh.uv;
		Vector4[] tangents = new Vector4[vertexCount];
		Vector3[] tan1 = new Vector3[vertexCount];
		Vector3[] tan2 = new Vector3[vertexCount];

		int j = 0;
		for (int c = 0; c < theMesh.subMeshCount; c++) {
			int[] triangles = theMesh.GetTriangles(c);
			int triangleCount = triangles.Length/3;
			int i2 = 0;
			for (j = 0; j <= triangleCount - 1; j++) {
				int i = triangles[i2];
				int i0 = triangles[i2 + 1];
				int i1 = triangles[i2 + 2];
				
				Vector3 v1 = vertices[i];
				Vector3 v2 = vertices[i0];
				Vector3 v3 = vertices[i1];
				
				Vector2 w1 = texcoords[i];
				Vector2 w2 = texcoords[i0];
				Vector2 w3 = texcoords[i1];
				
				float x1 = v2.x - v1.x;
				float x2 = v3.x - v1.x;
				float y1 = v2.y - v1.y;
				float y2 = v3.y - v1.y;
				float z1 = v2.z - v1.z;
				float z2 = v3.z - v1.z;
				
				float s1 = w2.x - w1.x;
				float s2 = w3.x - w1.x;
				float t1 = w2.y - w1.y;
				float t2 = w3.y - w1.y;
				
				// Solves the edge and UV differences for the object-space directions of increasing
				// u (sdir) and v (tdir).
				float r = 1.0f / (s1 * t2 - s2 * t1);
				Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
				Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);
				
				tan1[i] += sdir;
				tan1[i0] += sdir;
				tan1[i1] += sdir;
				
				tan2[i] += tdir;
				tan2[i0] += tdir;
				tan2[i1] += tdir;
				
				i2 += 3;
			}
		}
		
		j = 0;
		for (; j <= vertexCount - 1; j++) {
			Vector3 n = normals[j];
			Vector3 t = tan1[j];
			Vector3.OrthoNormalize(ref n, ref t);
			tangents[j].x = t.x;
			tangents[j].y = t.y;
			tangents[j].z = t.z;
			// handedness
			int w = (Vector3.Dot(Vector3.Cross(n, t), tan2[j]) < 0.0f) ? -1 : 1;
			tangents[j].w = w;
		}
		theMesh.tangents = tangents;
	}
}
