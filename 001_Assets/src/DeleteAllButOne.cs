/*
 * Keeps one random child by moving it to this object's parent, then destroys this object with the
 * remaining children.
 */
using UnityEngine;

public class DeleteAllButOne : MonoBehaviour
{
	void Start()
	{
		int count = transform.childCount;
		if (count < 1) return;

		int select = Random.Range(0, count);

		transform.GetChild(select).parent = transform.parent;
		Destroy(gameObject);
	}
}
