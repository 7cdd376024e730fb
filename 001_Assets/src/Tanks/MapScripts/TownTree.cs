/*
 * Registers its position as a town tree with ForestGenerator, then deletes its object.
 */
using UnityEngine;

public class TownTree : MonoBehaviour
{
	public void Start()
	{
		ForestGenerator.AddTreeTown(transform.position);
		Destroy(base.gameObject);
	}
}
