/*
 * Publishes this transform's right and up vectors as global shader vectors when Start runs.
 */
using UnityEngine;

public class TreeCameraUpdate : MonoBehaviour {

	// Use this for initialization
	public void Start () {
		Shader.SetGlobalVector("_CameraRight",transform.right);
	
		Shader.SetGlobalVector("_CameraUp",transform.up);
	}

}
