/*
 * At start, sets this renderer's material render queue to the configured value.
 */
using UnityEngine;

public class SetShaderQueue : MonoBehaviour
{
	public int queue = 2000;

	void Start()
	{
		GetComponent<Renderer>().material.renderQueue = queue;
	}
}
