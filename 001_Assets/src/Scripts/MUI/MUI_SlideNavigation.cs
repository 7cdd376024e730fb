/*
 * Draws a row of page dots as one mesh of quads, each with four vertices and two triangles,
 * centred on the origin. Set colours the quad at the given index green and the others black
 * through vertex colours. MUI_Slide calls Clear and then Build whenever its item count changes.
 */
using UnityEngine;

public class MUI_SlideNavigation : MonoBehaviour
{
	public MeshFilter dot;
	public float size = 1.0f;
	public float offset = 2.0f;

	public void Set(int idx)
	{
		Mesh mesh = dot.mesh;

		// Quad idx owns vertices idx×4 to idx×4+3; an empty mesh returns before any indexing.
		int el = idx * 4;
		Color[] colors = new Color[mesh.colors.Length];
		if (colors.Length == 0) {
			return;
		}
		for (int i = 0; i < mesh.colors.Length; i++)
		{
			colors[i] = Color.black;
		}

		for (int i = el; i < el + 4; i++)
		{
			colors[i] = Color.green;
		}

		mesh.colors = colors;
		dot.mesh = mesh;
	}

	public void Build(int dots)
	{
		Vector3[] vertices = new Vector3[4 * dots];
		Vector2[] uvs = new Vector2[4 * dots];
		Color[] colors = new Color[4 * dots];
		int[] indices = new int[6 * dots];

		// This is the x centre of the first quad. Example: 3 dots, size 1 and offset 2 give −(3 +
		// 2) + 1 = −4, and steps of 4 then give −4, 0 and 4.
		float offsetOrigin = -(dots * size + (dots - 1) / 2.0f * offset) + size;

		for (int i = 0; i < dots; i++)
		{
			int vertid = i * 4;
			int indid = i * 6;

			vertices[vertid + 0] = new Vector3(-size + offsetOrigin, -size, 0);
			vertices[vertid + 1] = new Vector3(size + offsetOrigin, -size, 0);
			vertices[vertid + 2] = new Vector3(size + offsetOrigin, size, 0);
			vertices[vertid + 3] = new Vector3(-size + offsetOrigin, size, 0);

			uvs[vertid + 0] = new Vector2(0, 0);
			uvs[vertid + 1] = new Vector2(1, 0);
			uvs[vertid + 2] = new Vector2(1, 1);
			uvs[vertid + 3] = new Vector2(0, 1);

			colors[vertid + 0] = colors[vertid + 1] = colors[vertid + 2] = colors[vertid + 3] = Color.black;

			indices[indid] = vertid + 2;
			indices[indid + 1] = vertid + 1;
			indices[indid + 2] = vertid + 0;

			indices[indid + 3] = vertid + 0;
			indices[indid + 4] = vertid + 3;
			indices[indid + 5] = vertid + 2;

			offsetOrigin += offset + size * 2.0f;
		}

		Mesh m = new Mesh()
		{
			vertices = vertices,
			triangles = indices,
			uv = uvs,
			colors = colors
		};
		m.RecalculateNormals();

		dot.mesh = m;
	}

	public void Clear()
	{
		dot.mesh.Clear();
		dot.mesh = null;
	}
}
