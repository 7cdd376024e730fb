using UnityEngine;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class StationBuilder_Modules : MonoBehaviour
{
	public int maxModulesOnTop = 5;
	public Transform addons;

	private static List<StationSlot> slots;
	private List<List<StationSlot>> elements;
	private int depth = 5;

	void Awake()
	{
		Reset();
	}


	public void Reset()
	{
		depth = maxModulesOnTop;
		slots = new List< StationSlot >();
	}


	public void AddSlots( Transform tp )
	{
		if (slots == null)
			slots = new List<StationSlot>();

		foreach( Transform t1 in tp )
		{
			if (t1.gameObject.activeSelf)
			{
				StationSlot s = t1.gameObject.GetComponent< StationSlot >();
				if (s == null || s.IsElement())
				{
					AddSlots(t1);
				}
				else
				{
					slots.Add(s);
				}
			}
		}
	}

	public void GenerateModules()
	{
		depth--;
		List<StationSlot> prevSlots = slots;
		slots = new List<StationSlot>();

		foreach( StationSlot s0 in prevSlots )
		{
			Transform t1 = GetElement(s0.slotSize);
			if (t1 == null)
				continue;
			GameObject g = Object.Instantiate( t1.gameObject, s0.transform.position, s0.transform.rotation );
			g.transform.parent = s0.transform.parent;

			if (depth > 0)
				AddSlots(g.transform);
		}

		if (slots.Count > 0)
			GenerateModules();
	}


	Transform GetElement(StationSlot.eStationSlotSize size)
	{
		if (elements == null)
			CollectElements();

		if (depth > 1)
		{
			if ((int)size < 0 || (int)size >= elements.Count || elements[(int)size].Count == 0)
				return null;

			return elements[ (int)size ][ Random.Range(0, elements[(int)size].Count) ].transform;
		}

		if ((int)size < 0 || (int)size >= elements.Count || elements[(int)size].Count == 0)
			return null;

		int count = elements[ (int)size ].Count;
		int index = Random.Range( 0, count );
		StationSlot slot = elements[ (int)size ][ index ];
		int attempts = count;
		while( slot.HasSlots() && attempts-- > 0)
		{
			index++;
			slot = elements[ (int)size ][ index % count ];
		}
		return slot.transform;
	}

	void CollectElements()
	{
		elements = new List<List<StationSlot>>();
		for (StationSlot.eStationSlotSize s = StationSlot.eStationSlotSize.num; s-- > 0; )
		{
			elements.Add( new List<StationSlot>() );
		}

		foreach(Transform t0 in addons)
		{
			if (t0.gameObject.activeSelf)
			{
				StationSlot ss = t0.gameObject.GetComponent< StationSlot >();
				if (ss == null)
					continue;
				elements[ (int)ss.slotSize ].Add( ss );
			}
		}
	}
}
