/*
 * Assembles a random ship hull in the editor when buildNow is ticked, or when Build is called. It
 * uses part prefabs kept under child groups named for front, mid, back, top and side. CreateHull
 * places a random back section and then chains midSections mid sections and one front section.
 * Each new section is aligned so its _Slot_Back meets the previous section's _Slot_Front. Slot
 * children named _Slot_Top or _Slot_Side get random add-ons. Finally the station module builder
 * fills the hull's slots.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class BigShipBuilder : MonoBehaviour {
	public bool				buildNow;
	public int				midSections		= 1;
	public StationBuilder_Modules stationBuilderModules;

	public Transform		body;
	List<GameObject>		fronts;
	List<GameObject>		mids;
	List<GameObject>		backs;

	List<GameObject>		topsA;
	List<GameObject>		topsB;
	List<GameObject>		sidesA;
	List<GameObject>		sidesB;

	void Awake() {
		buildNow = false;
	}

	void Update () {
		if(buildNow) {
			buildNow = false;
			Build(null);
		}
	}

	/// <summary>
	/// Any earlier hull is destroyed first, so repeated builds replace the hull instead of stacking
	/// new ones.
	/// </summary>
	public void Build(Transform parent, string f = "_Front", string m = "_Mid", string b = "_Back") {
		FillLists(f, m, b);
		if(body != null) DestroyImmediate(body.gameObject);
		
		CreateHull(parent);

		AddCannons();
	}

	void FillLists(string front, string mid, string back) {
		fronts = new List<GameObject>();
		mids = new List<GameObject>();
		backs = new List<GameObject>();

		topsA = new List<GameObject>();
		sidesA = new List<GameObject>();
		topsB = new List<GameObject>();
		sidesB = new List<GameObject>();

		// Only active groups and active parts are collected, so a part can be left out by
		// disabling it.
		foreach(Transform t in transform) {
			if(!t.gameObject.activeSelf) continue;
			if(t.gameObject.name == front) AddChildsToList(t, fronts);
			else if(t.gameObject.name == mid) AddChildsToList(t, mids);
			else if(t.gameObject.name == back) AddChildsToList(t, backs);
			else if(t.gameObject.name == "_Top_A") AddChildsToList(t, topsA);
			else if(t.gameObject.name == "_Side_A") AddChildsToList(t, sidesA);
			else if(t.gameObject.name == "_Top_B") AddChildsToList(t, topsB);
			else if(t.gameObject.name == "_Side_B") AddChildsToList(t, sidesB);
		}
	}

	void AddChildsToList(Transform parent, List<GameObject> l) {
		foreach(Transform t in parent) {
			if(!t.gameObject.activeSelf) continue;
			l.Add(t.gameObject);
		}
	}
	
	void CreateHull(Transform parent) {
		// The hull is parented to the given parent, which may be null. Its pose is copied from
		// that parent, or from this builder when the parent is null.
		body = new GameObject().transform;
		body.parent = parent;
		if(parent == null) parent = transform;
		body.position = parent.position;
		body.rotation = parent.rotation;
		body.gameObject.name = "_ShipHull";

		// The front, back and, when midSections is above zero, mid groups each need at least one
		// active part.
		Transform back = Instantiate(backs[Random.Range(0, backs.Count)], body.position, body.rotation).transform;
		back.parent = body;
		AddAddons(back);


		Transform s = null;
		foreach(Transform t in back) {
			if(t.gameObject.name == "_Slot_Front") {
				s = t;
				break;
			}
		}
		if(s == null) return;


		Transform temp = null;

		// The loop runs midSections times; zero or less adds no mid sections.
		for(int i = midSections; i-- > 0;) {
			temp = Instantiate(mids[Random.Range(0, mids.Count)], s.position, s.rotation).transform;
			temp.parent = body;
			AddAddons(temp);

			foreach(Transform t in temp) {
				if(t.gameObject.name == "_Slot_Back") {
					s = t;
					break;
				}
			}
			if(s == null) return;

			// Moving back by the back slot's local offset puts that slot where the previous front
			// slot was.
			temp.Translate(-s.localPosition);
			foreach(Transform t in temp) {
				if(t.gameObject.name == "_Slot_Front") {
					s = t;
					break;
				}
			}
			if(s == null) return;
		}

		temp = Instantiate(fronts[Random.Range(0, fronts.Count)], s.position, s.rotation).transform;
		temp.parent = body;
		AddAddons(temp);
		
		foreach(Transform t in temp) {
			if(t.gameObject.name == "_Slot_Back") {
				s = t;
				break;
			}
		}
		if(s == null) return;

		temp.Translate(-s.localPosition);

		// The joint is briefly reparented to read its position in hull space. Every section is
		// then shifted by minus half of that position; for example, a joint 40 units along z moves
		// each section by -20.
		s.parent = body;
		Vector3 d = s.localPosition / -2;
		s.parent = temp;

		foreach(Transform t in body) {
			t.Translate(d);
		}
	}

	void AddCannons() {
		StationBuilder_Modules sbm = stationBuilderModules;
		if(sbm == null) return;

		sbm.Reset();
		sbm.AddSlots(body);
		sbm.GenerateModules();
	}

	void AddAddons(Transform section) {
		foreach(Transform t in section) {
			if(t.gameObject.name == "_Slot_Top_A") AddTop(section, t, topsA, false);
			else if(t.gameObject.name == "_Slot_Side_A") AddTop(section, t, sidesA, true);
			else if(t.gameObject.name == "_Slot_Top_B") AddTop(section, t, topsB, false);
			else if(t.gameObject.name == "_Slot_Side_B") AddTop(section, t, sidesB, true);
		}
	}

	void AddTop(Transform parent, Transform slot, List<GameObject> parts, bool mirror) {
		if(parts == null || parts.Count < 1) return;
		GameObject go = parts[Random.Range(0, parts.Count)];

		Instantiate(go, slot.position, slot.rotation).transform.parent = parent;
		if(!mirror) return;

		// Side slots get a mirrored twin whose local x position and x scale are negated, so a part
		// at x 12 is copied at x -12, flipped.
		Transform mir = Instantiate(go, slot.position, slot.rotation).transform;
		mir.parent = parent;
		Vector3 v3 = mir.localPosition;
		v3.x *= -1;
		mir.localPosition = v3;
		v3 = mir.localScale;
		v3.x *= -1;
		mir.localScale = v3;
	}
}
