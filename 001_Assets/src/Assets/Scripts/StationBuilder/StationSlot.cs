/*
 * Marks a station attachment point or part. StationBuilder_Modules descends through elements and
 * collects other slots to fill with addons of the matching slotSize, and in the editor each slot
 * draws its footprint as gizmos.
 */
using UnityEngine;

[ExecuteAlways]
public class StationSlot : MonoBehaviour
{
	public enum eStationSlotType
	{
		element,
		slot,
		endslot
	}
	public enum eStationSlotSize
	{
		tank,
		flat,
		Long,
		antena,
		medium,
		small,
		tall,
		solar_panels,
		cannon,
		cannon_small,
		cannon_big,
		num
	}

	/// <summary>
	/// Box sizes per slot size, indexed by enum order, so entries must match eStationSlotSize
	/// before num.
	/// </summary>
	static readonly Vector3[] dimensions = {
		new Vector3(15, 20, 50), // tank
		new Vector3(30, 5, 50), // flat
		new Vector3(8, 8, 120),	// Long
		new Vector3(3, 30, 7),	// antena
		new Vector3(18, 5, 30), // medium
		new Vector3(8, 4, 16), // small
		new Vector3(8, 40, 16),	// tall
		new Vector3(5, 100, 150),	// solar_panels
		new Vector3(8, 5, 14),	// cannon
		new Vector3(6, 4, 9),	// cannon_small
		new Vector3(12, 8, 18),	// cannon_big
	};

	public eStationSlotType slotType;
	public eStationSlotSize slotSize;
	
	/// <summary>
	/// Checks direct children only; the module generator uses this on its final levels to prefer
	/// parts with no further slots.
	/// </summary>
	public bool HasSlots()
	{
		foreach(Transform t in transform)
		{
			if (t.gameObject.GetComponent< StationSlot >() != null)
				return true;
		}
		return false;
	}

	public bool IsElement()
	{
		return slotType == eStationSlotType.element;
	}

	void OnDrawGizmos()
	{
		if (slotType == eStationSlotType.element)
			Draw( Color.yellow );
		else
			Draw( Color.green );
	}

	void OnDrawGizmosSelected()
	{
		Draw( Color.white );
	}

	/// <summary>
	/// Draws only outside play mode: a box resting on the pivot, a red width line along local x and
	/// a blue length line along local z, then resets the gizmo matrix.
	/// </summary>
	void Draw(Color c)
	{
		if (Application.isPlaying)
			return;

		Gizmos.color = c;
		Vector3 d = dimensions[ (int)slotSize ];
		Vector3 center = new Vector3( 0, d.y/2, 0 );
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube( center, d );

		Gizmos.color = Color.red;
		Gizmos.DrawLine( new Vector3( d.x*0.5f, 0, 0 ), new Vector3( d.x*-0.5f, 0, 0 ) );
		Gizmos.color = Color.blue;
		Gizmos.DrawLine( new Vector3( 0, 0, d.z*0.5f ), new Vector3( 0, 0, d.z*-0.5f ) );
		Gizmos.matrix = Matrix4x4.identity;
	}

}
