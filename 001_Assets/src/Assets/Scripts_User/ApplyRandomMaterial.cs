/*
 * On start, it gives this renderer one material picked at random from the array.
 */
using UnityEngine;

public class ApplyRandomMaterial : MonoBehaviour {

	public Material[]	materials;

	void Start () {
		GetComponent<Renderer>().material = materials[Random.Range(0, materials.Length)];
	}
}
