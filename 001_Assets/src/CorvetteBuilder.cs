/*
 * Rebuilds a random corvette hull when buildNow is ticked, also in edit mode. It gathers child
 * templates named _Front, _Mid and _Back and destroys the previous body. It then places a random
 * back, midSections random mids and a random front, each at the _SlotFront child of the piece
 * before it, all parented under body. Finally a StationBuilder_Modules on this object adds slots
 * and modules.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CorvetteBuilder : MonoBehaviour
{
	public int midSections = 1;

	List<GameObject> fronts;
	List<GameObject> mids;
	List<GameObject> backs;

	public bool buildNow = false;
	public Transform body;

	void Update()
	{
		if (buildNow)
		{
			// Cleared first so each tick runs exactly one build.
			buildNow = false;
			Build();
		}
	}

	void Build()
	{
		FillLists();
		if (body != null)
			DestroyImmediate(body.gameObject);
		CreateHull();
		AddCannons();
	}

	void FillLists()
	{
		fronts = new List<GameObject>();
		mids = new List<GameObject>();
		backs = new List<GameObject>();

		foreach (Transform child in transform)
		{
			if (child.gameObject.name == "_Front")
				fronts.Add(child.gameObject);
			else if (child.gameObject.name == "_Mid")
				mids.Add(child.gameObject);
			else if (child.gameObject.name == "_Back")
				backs.Add(child.gameObject);
		}
	}

	void CreateHull()
	{
		// Each template list needs at least one entry, since Random.Range(0, 0) returns 0 and an
		// empty list has no index 0.
		body = Instantiate(backs[Random.Range(0, backs.Count)], transform.position, transform.rotation).transform;
		Transform slot = null;
		foreach (Transform child in body)
		{
			if (child.gameObject.name == "_SlotFront")
			{
				slot = child;
				break;
			}
		}

		// A back without _SlotFront leaves the hull as the back piece alone.
		if (slot == null)
			return;

		int m = midSections;
		while (m-- > 0)
		{
			Transform midSect = Instantiate(mids[Random.Range(0, mids.Count)], slot.position, slot.rotation).transform;
			midSect.parent = body;
			foreach (Transform child in midSect)
			{
				if (child.gameObject.name == "_SlotFront")
				{
					slot = child;
					break;
				}
			}
			if (slot == null)
				return;
		}
		var frontModel = Instantiate(fronts[Random.Range(0, fronts.Count)], slot.position, slot.rotation).transform;
		frontModel.parent = body;
	}

	void AddCannons()
	{
		StationBuilder_Modules sb = GetComponent<StationBuilder_Modules>();
		if (sb == null)
			return;
		sb.AddSlots(body);
		sb.GenerateModules();
	}
}
