// Stand-in for UnityEngine (Unity engine): Mesh (vertex data, sub-meshes, normals and bounds computed for real) and CombineInstance.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class Mesh : Object
	{
		Vector3[] verts = Array.Empty<Vector3>();
		Vector3[] norms = Array.Empty<Vector3>();
		Vector4[] tangs = Array.Empty<Vector4>();
		Color[] cols = Array.Empty<Color>();
		readonly Vector2[][] uvs = { Array.Empty<Vector2>(), Array.Empty<Vector2>() };
		List<int[]> subMeshes = new List<int[]> { Array.Empty<int>() };
		internal Object owner; // the MeshFilter that made this instance (MeshFilter.mesh)

		public Mesh() { }

		internal Mesh Copy()
		{
			var m = new Mesh { name = name + " Instance", verts = verts, norms = norms, tangs = tangs, cols = cols, bounds = bounds };
			Array.Copy(uvs, m.uvs, uvs.Length);
			m.subMeshes = new List<int[]>(subMeshes);
			return m;
		}

		public Bounds bounds { get; set; }
		public int vertexCount => verts.Length;

		// Arrays are copied in and out, as Unity does.
		public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
		public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])value.Clone(); }
		public Vector4[] tangents { get => (Vector4[])tangs.Clone(); set => tangs = (Vector4[])value.Clone(); }
		public Color[] colors { get => (Color[])cols.Clone(); set => cols = (Color[])value.Clone(); }
		public Vector2[] uv { get => GetUV(0); set => uvs[0] = (Vector2[])value.Clone(); }
		public Vector2[] uv2 { get => GetUV(1); set => uvs[1] = (Vector2[])value.Clone(); }
		Vector2[] GetUV(int channel) => (Vector2[])uvs[channel].Clone();

		public int[] triangles
		{
			get
			{
				var all = new List<int>();
				foreach (int[] s in subMeshes) all.AddRange(s);
				return all.ToArray();
			}
			set
			{
				CheckIndices(value);
				subMeshes = new List<int[]> { (int[])value.Clone() };
				RecalculateBounds();
			}
		}

		public int subMeshCount
		{
			get => subMeshes.Count;
			set
			{
				while (subMeshes.Count > value) subMeshes.RemoveAt(subMeshes.Count - 1);
				while (subMeshes.Count < value) subMeshes.Add(Array.Empty<int>());
			}
		}

		void CheckIndices(IList<int> indices)
		{
			if (indices.Count % 3 != 0) throw new ArgumentException("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
			foreach (int i in indices)
				if (i < 0 || i >= verts.Length) throw new ArgumentException("Failed setting triangles. Some indices are referencing out of bounds vertices.");
		}

		public void SetTriangles(int[] triangles, int submesh) => SetTriangles((IList<int>)triangles, submesh);
		public void SetTriangles(List<int> triangles, int submesh) => SetTriangles((IList<int>)triangles, submesh);
		public void SetTriangles(int[] triangles, int submesh, bool calculateBounds) => SetTriangles((IList<int>)triangles, submesh, calculateBounds);
		public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds) => SetTriangles((IList<int>)triangles, submesh, calculateBounds);
		void SetTriangles(IList<int> triangles, int submesh, bool calculateBounds = true)
		{
			if (submesh < 0 || submesh >= subMeshes.Count) throw new ArgumentException("Failed setting triangles. Submesh index is out of bounds.");
			CheckIndices(triangles);
			subMeshes[submesh] = new List<int>(triangles).ToArray();
			if (calculateBounds) RecalculateBounds();
		}
		public int[] GetTriangles(int submesh) => (int[])subMeshes[submesh].Clone();

		public void SetVertices(List<Vector3> inVertices) => verts = inVertices.ToArray();
		public void SetVertices(Vector3[] inVertices) => verts = (Vector3[])inVertices.Clone();
		/// <summary>
		/// Only channels 0 and 1 exist here, so a higher channel throws IndexOutOfRangeException;
		/// Unity accepts channels 0 to 7.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> inUVs) => uvs[channel] = inUVs.ToArray();
		public void SetUVs(int channel, Vector2[] inUVs) => uvs[channel] = (Vector2[])inUVs.Clone();
		public void SetColors(List<Color> inColors) => cols = inColors.ToArray();
		public void SetColors(Color[] inColors) => cols = (Color[])inColors.Clone();
		public void GetColors(List<Color> outColors)
		{
			outColors.Clear();
			outColors.AddRange(cols);
		}

		public void Clear() => Clear(true);
		public void Clear(bool keepVertexLayout)
		{
			verts = Array.Empty<Vector3>();
			norms = Array.Empty<Vector3>();
			tangs = Array.Empty<Vector4>();
			cols = Array.Empty<Color>();
			for (int i = 0; i < uvs.Length; i++) uvs[i] = Array.Empty<Vector2>();
			subMeshes = new List<int[]> { Array.Empty<int>() };
			bounds = default;
		}

		public void MarkDynamic() { }
		/// <summary>
		/// Does nothing here, so the mesh stays readable and editable; in Unity,
		/// markNoLongerReadable true frees the CPU copy and later reads of its data fail.
		/// </summary>
		public void UploadMeshData(bool markNoLongerReadable) { }

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = default; return; }
			Vector3 min = verts[0], max = verts[0];
			foreach (Vector3 v in verts)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Each vertex gets the normalized sum of its triangles' cross products (area-weighted face normals).
		public void RecalculateNormals()
		{
			var n = new Vector3[verts.Length];
			foreach (int[] tris in subMeshes)
				for (int i = 0; i + 2 < tris.Length; i += 3)
				{
					Vector3 face = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
					n[tris[i]] += face;
					n[tris[i + 1]] += face;
					n[tris[i + 2]] += face;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}

		public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) => CombineMeshes(combine, mergeSubMeshes, true);
		// Concatenates the given meshes' sub-meshes, positions and normals moved by each instance's matrix.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			var v = new List<Vector3>();
			var nrm = new List<Vector3>();
			var c = new List<Color>();
			var uv0 = new List<Vector2>();
			var uv1 = new List<Vector2>();
			var subs = new List<int[]>();
			bool hasC = false, hasUv0 = false, hasUv1 = false;
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null) continue;
				Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
				int start = v.Count;
				foreach (Vector3 p in m.verts) v.Add(mat.MultiplyPoint3x4(p));
				foreach (Vector3 p in m.norms) nrm.Add(mat.MultiplyVector(p).normalized);
				hasC |= Pad(c, m.cols, m.verts.Length);
				hasUv0 |= Pad(uv0, m.uvs[0], m.verts.Length);
				hasUv1 |= Pad(uv1, m.uvs[1], m.verts.Length);
				int[] src = m.subMeshes[Math.Clamp(ci.subMeshIndex, 0, m.subMeshes.Count - 1)];
				subs.Add(Array.ConvertAll(src, i => i + start));
			}
			// Tangents are not carried over, so the combined mesh has none; Unity combines
			// tangents too.
			Clear();
			verts = v.ToArray();
			norms = nrm.Count == v.Count ? nrm.ToArray() : Array.Empty<Vector3>();
			if (hasC) cols = c.ToArray();
			if (hasUv0) uvs[0] = uv0.ToArray();
			if (hasUv1) uvs[1] = uv1.ToArray();
			if (mergeSubMeshes)
			{
				var all = new List<int>();
				foreach (int[] s in subs) all.AddRange(s);
				subMeshes = new List<int[]> { all.ToArray() };
			}
			else subMeshes = subs.Count > 0 ? subs : new List<int[]> { Array.Empty<int>() };
			RecalculateBounds();
		}

		// Appends a channel, or default values where a mesh lacks it, so channels stay aligned with the vertices.
		static bool Pad<T>(List<T> to, T[] from, int count)
		{
			bool has = from.Length == count && count > 0;
			to.AddRange(has ? from : new T[count]);
			return has;
		}
	}
}
