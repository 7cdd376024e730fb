/*
 * Renderer.material gives this renderer its own material copy. Its texture offset advances by
 * speed units per second.
 */
using UnityEngine;

public class ScrollUV : MonoBehaviour {
	public Vector2 speed = Vector2.zero;
	private Vector2 offset = Vector2.zero;
	Material mat;

	public void Start() {
		mat = GetComponent<Renderer>().material;
		offset = mat.mainTextureOffset;	
	}

	public void Update () {
		offset += speed * Time.deltaTime;
		mat.mainTextureOffset = offset;
	}
}
