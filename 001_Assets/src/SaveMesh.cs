/*
 * Holds inspector settings only; the class defines no methods.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SaveMesh:MonoBehaviour {
	public bool center;
	public bool resetScale;
	public bool clearUV2;
	public bool saveNow;
	public string saveName = "Meshes/Station_addons/Element_";
}
