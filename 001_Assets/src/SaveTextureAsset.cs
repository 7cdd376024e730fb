/*
 * Declares a camera field and three methods whose bodies are empty.
 */
using UnityEngine;

public class SaveTextureAsset : MonoBehaviour {
	Camera cam;

	public void Start() {
	}

	public void Update() {
	}

	public void SavePlaneAsset() {
	}

}
