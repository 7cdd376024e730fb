/*
 * Paints up to three shader colour slots (_Color1, _Color2, _Color3) on one material of this
 * object's renderer. It searches upward for the nearest ancestor PlaneBody and that body's player
 * ship. If a ship exists, this component registers itself on the ship and takes its colours from
 * the ship's colorSetup. Otherwise it uses its own colors array. Colours are applied at start,
 * again one frame later, and whenever PaintDecalList.updateNow is raised.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Steamworks;


//---------------------------------------------------------------------------------------
[ExecuteAlways]
public class ApplyColors : MonoBehaviour
{//=======================================
	public int materialIndex = 0;
	PlaneBody pb;
	PlayerShip pp;
	Renderer rend;
	/// <summary>
	/// Shader property IDs shared by all instances and filled once by the first InitData. Index 0
	/// to 2 maps to _Color1 to _Color3.
	/// </summary>
	static int[] cIndex;

	//---------------------------------------------------------------------------------------
	IEnumerator Start()
	{//..........................................
		if(Application.isPlaying)
   			Apply();

   		// This second pass runs one frame later. Apply repeats InitData while pp is still null, so
   		// a ship linked after the first frame is still picked up.
   		yield return null;
   		if(Application.isPlaying)
   			Apply();


	}//.........................................


	//---------------------------------------------------------------------------------------
	private void InitData()
	{//..........................................
		if(cIndex == null)
		{
			cIndex = new int[3];
			cIndex[0] = Shader.PropertyToID("_Color1");
			cIndex[1] = Shader.PropertyToID("_Color2");
			cIndex[2] = Shader.PropertyToID("_Color3");
		}
		rend = GetComponent<Renderer>();
		if(rend == null)
			return;
		
		// Walks up from the parent and stops at the first PlaneBody it finds. pb is kept between
		// calls, so once found, later calls skip the search.
		for(Transform t = transform.parent ; pb == null && t != null ; t = t.parent)
		{
			pb = t.GetComponent<PlaneBody>();
		}

		if(pb == null)
			return;

		pp = pb.GetPlayerPlane();
		if(pp != null)
		{
			pp.applyColors = this;
		}
		else
		{
			ApplyMyColors();
		}
	}//.........................................


	//---------------------------------------------------------------------------------------
	private void Apply()
	{//..........................................
		// Without a ship, every Apply call re-runs InitData.
		if(pp == null)
			InitData();
		
		if(pp == null || rend == null)
			return;
		
		if(pp.colorSetup == null)
		{
			ApplyMyColors();
			return;
		}

		// Renderer.materials returns per-renderer copies, so the edited array must be assigned
		// back to the renderer before the change shows.
		Material[] mm = rend.materials;
		Material m = mm[materialIndex];
		int i = 3;
		// Counts down 2, 1, 0, setting each slot from the matching entry of colorSetup.colors.
		while(i-- > 0)
		{
			m.SetColor(cIndex[i], pp.colorSetup.colors[i]);
		}
		mm[materialIndex] = m;
		rend.materials = mm;

	}//.........................................

	//---------------------------------------------------------------------------------------
	private void ApplyMyColors()
	{//..........................................
		if(colors == null)
			return;

		Material[] mm = rend.materials;
		Material m = mm[materialIndex];

		// At most three colours are used. With two entries only _Color2 and _Color1 are set, and
		// any entries past the third are ignored.
		int i = Mathf.Min(colors.Length, 3);
		while(i-- > 0)
		{
			m.SetColor(cIndex[i], colors[i]);
		}
		mm[materialIndex] = m;
		rend.materials = mm;

	}//.........................................


	public bool saveColors;
	public Color[] colors;
	public bool applyColorsToMaterial;


	//---------------------------------------------------------------------------------------
	void LateUpdate()
	{//..........................................

		// The shared flag is cleared by the first ApplyColors whose LateUpdate sees it, so other
		// instances running later in the same frame find it false.
		if(!PaintDecalList.updateNow)return;
		PaintDecalList.updateNow = false;
		Apply();


	}//.........................................

	public Color GetMaterialColor(int i)
	{//..........................................
		// An index above 2 falls back to 0, so GetMaterialColor(5) reads _Color1.
		if(i>2)i=0;
		return rend.materials[materialIndex].GetColor(cIndex[i]);

	}//.........................................



}



//---------------------------------------------------------------------------------------
