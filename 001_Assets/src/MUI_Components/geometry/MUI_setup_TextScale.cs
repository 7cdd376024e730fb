using UnityEngine;

/*
Updates the scale so the text isn't distorted by the parents' scale.
*/

//Gameobject with textmesh
//should be called after scale has changed - invoke Calculate()

public class MUI_setup_TextScale : MonoBehaviour
{
	void Start()
	{
		Calculate();
	}

	/// <summary>
	/// Cancels the parents' uneven scale: x gets the ratio of the accumulated parent y to x scale.
	/// Example: parents (2,1) and local y 0.5 give (0.25, 0.5, 1), so the world scale is 0.5 by
	/// 0.5.
	/// </summary>
	public void Calculate()
	{
		Vector3 scale = new Vector3(transform.localScale.y, transform.localScale.y, 1.0f);
		Vector3 tmp_scale = new Vector3(1.0f, 1.0f, 1.0f);

		Transform tr = transform.parent;

		//adapt scale to parent's scale:
		while (tr)
		{
			tmp_scale.x *= tr.localScale.x;
			tmp_scale.y *= tr.localScale.y;

			tr = tr.parent;
		}

		scale.x *= tmp_scale.y / tmp_scale.x;

		transform.localScale = scale;
	}

	/// <summary>
	/// The old x is ignored because Calculate derives x from y.
	/// </summary>
	public void CalculateAuto()   
	{
		TextMesh tm = gameObject.GetComponent<TextMesh>();

		tm.characterSize = 1.0f;
		tm.fontSize = 30;

		Vector3 scale = new Vector3(transform.localScale.y, transform.localScale.y, 1.0f);
		scale.y = 0.2f;                     

		transform.localScale = scale;           //scale correct for scene size; Please adjust if needed
		Calculate();
	}
}
