/*
 * Editor helper that reassigns materials across this object's descendants by GameObject name.
 * Ticking applyNow runs one pass, and the flag then clears itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ApplyMaterialByName : MonoBehaviour 
{
	public bool applyNow = false;
	public Material defaultMat;
	public Material[] mat;
	public string[] names;


	//---------------------------------------------------------------------------------------
	void Update()
	{//..........................................
		if(!applyNow) return;
		applyNow = false;
		Process(transform);

	}//.........................................

	
	//---------------------------------------------------------------------------------------
	private void Process(Transform p)
	{//..........................................
		// Recurses depth-first through every descendant. The object carrying this component is not
		// itself processed.
		foreach(Transform t in p)
		{
			ApplyTo(t);
			Process(t);
		}

	}//.........................................
	
	
	//---------------------------------------------------------------------------------------
	private void ApplyTo(Transform t)
	{//..........................................
		Renderer r = t.gameObject.GetComponent<Renderer>();
		if(r == null)
			return;

		bool found = false;
		// The first index whose name matches wins. names needs at least as many entries as mat,
		// and objects with no match get defaultMat.
		for(int i = 0 ; i < mat.Length ; i++)
		{
			if(t.gameObject.name == names[i])
			{
				r.material = mat[i];
				found = true;
				break;
			}
		}
		if(!found)
		{
			r.material = defaultMat;
		}


	}//.........................................
	
}
