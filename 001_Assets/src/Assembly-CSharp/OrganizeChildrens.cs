/*
 * Works in edit mode too: ticking organizeNow lays the direct children out in a grid during one
 * Update, then clears the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrganizeChildrens : MonoBehaviour
{
	private void Update()
	{
		if (!this.organizeNow)
		{
			return;
		}
		this.Organize(base.transform);
		this.organizeNow = false;
	}

	private void Organize(Transform p)
	{
		Vector3 nextPosition = Vector3.zero;
		int column = 0;
		foreach (object obj in p)
		{
			Transform child = (Transform)obj;
			child.localPosition = nextPosition;
			nextPosition.x += this.offsetX;
			column++;
			// With rowLength 5, children 0 to 4 share z 0, and child 5 restarts x at 0 on z
			// offsetZ.
			if (column >= this.rowLength)
			{
				column = 0;
				nextPosition.z += this.offsetZ;
				nextPosition.x = 0f;
			}
		}
	}

	public bool organizeNow;

	public int rowLength = 5;

	public float offsetX = 1f;

	public float offsetZ = 3f;
}
