/*
 * Renames its GameObject to "x" when it awakes.
 */
using UnityEngine;

public class NoMergeMesh : MonoBehaviour
{
	public void Awake()
	{
		base.gameObject.name = "x";
	}
}
