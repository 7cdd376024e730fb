/*
 * Shows or hides a decal on this object's renderer, based on the player ship's colour setup. It
 * finds the nearest ancestor PlaneBody and its ship, reads the decal number stored for decalID,
 * and loads that texture from DecalsManager. It applies once at start and again on each LateUpdate
 * that finds PaintDecalList.updateDecalNow above zero.
 */
using UnityEngine;
using Steamworks;


//---------------------------------------------------------------------------------------
public class ApplyDecal : MonoBehaviour
{//=======================================
	public eDecal decalID;
	PlaneBody pb;
	PlayerShip pp;
	Renderer rend;


	//---------------------------------------------------------------------------------------
	void Start()
	{//..........................................
   		Apply();


	}//.........................................


	//---------------------------------------------------------------------------------------
	private void InitData()
	{//..........................................
		// The _MainTex ID is looked up once per instance and cached in tIndex.
		if(tIndex == -1) tIndex = Shader.PropertyToID("_MainTex");
		rend = GetComponent<Renderer>();
		if(rend == null)
			return;
		
		for(Transform t = transform.parent ; pb == null && t != null ; t = t.parent)
		{
			pb = t.GetComponent<PlaneBody>();
		}

		if(pb == null)
			return;

		pp = pb.GetPlayerPlane();

	}//.........................................


	//---------------------------------------------------------------------------------------
	private void Apply()
	{//..........................................
		// While no ship has been found, each Apply repeats the parent search.
		if(pp == null)
			InitData();
		
		if(pp == null || rend == null)
			return;
		
		if(pp.colorSetup == null)
		{
			return;
		}

		// decalID is cast to an index into colorSetup.decals. A stored value of 0 or less means no
		// decal, so the renderer is disabled and no texture is fetched.
		int index = pp.colorSetup.decals[(int)decalID];
		rend.enabled = index > 0;
		if(rend.enabled)
		{
			rend.material.SetTexture(tIndex, DecalsManager.GetTexture(index));
		}

	}//.........................................



	//---------------------------------------------------------------------------------------
	int tIndex = -1;
	void LateUpdate()
	{//..........................................
		// The counter is shared by all instances and acts as a countdown. Each LateUpdate that
		// finds it positive takes one unit, so a value of 3 lets three refreshes run before it
		// stops.
		if(PaintDecalList.updateDecalNow < 1)return;
		PaintDecalList.updateDecalNow--;
		Apply();


	}//.........................................



}



//---------------------------------------------------------------------------------------
