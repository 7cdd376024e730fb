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
		Vector3 a = Vector3.zero;
		int num = 0;
		foreach (object obj in p)
		{
			Transform transform = (Transform)obj;
			transform.localPosition = a;
			a.x += this.offsetX;
			num++;
			if (num >= this.rowLength)
			{
				num = 0;
				a.z += this.offsetZ;
				a.x = 0f;
			}
		}
	}

	public bool organizeNow;

	public int rowLength = 5;

	public float offsetX = 1f;

	public float offsetZ = 3f;
}
