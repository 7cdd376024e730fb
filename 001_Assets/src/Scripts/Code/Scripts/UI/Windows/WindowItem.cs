/*
 * Holds inspector-assigned text meshes, renderers, mesh filters and objects for a window entry.
 */
using UnityEngine;

public class WindowItem : MonoBehaviour
{
	public TextMesh[] textMeshes;
	public Renderer[] renderers;
	public MeshFilter[] meshFilters;
	public GameObject[] objects;
}
