/*
 * Draws editor gizmos for a big-ship slot. The wire box takes its size from the dimensions table
 * and is shifted by the offsets table times that size. Short red, green and blue axis lines are
 * added. Front slots are yellow, other slots cyan, and any selected slot white. Nothing is drawn
 * while the game is playing.
 */
using UnityEngine;

[ExecuteAlways]
public class BigShipSlot : MonoBehaviour {
	public enum eShipSlotType { front, back, side_A, side_B, top_A, top_B }
	/// <summary>
	/// Both tables are indexed by the eShipSlotType value, so each entry must follow the enum
	/// order.
	/// </summary>
	static readonly Vector3[] dimensions = {
		new Vector3(10, 10, 10), new Vector3(10, 10, 10),
		new Vector3(30, 50, 30),
		new Vector3(40, 20, 20),
		new Vector3(30, 20, 60),
		new Vector3(15, 40, 80),
	};
	static readonly Vector3[] offsets = {
		new Vector3(0, 0, .5f), new Vector3(0, 0, -.5f),
		new Vector3(.5f, 0, 0),
		new Vector3(.5f, 0, 0),
		new Vector3(0, .5f, 0),
		new Vector3(0, .5f, 0),
	};

	public eShipSlotType	slotType;
	public GameObject		damagedWall;

	void OnDrawGizmos() {
		if(slotType == eShipSlotType.front) Draw(Color.yellow);
		else Draw(Color.cyan);
	}
	void OnDrawGizmosSelected() {
		Draw(Color.white);
	}

	void Draw(Color c) {
		Vector3 dim = dimensions[(int)slotType];
		if(Application.isPlaying) return;

		Gizmos.color = c;
		float z = dim.z / 2;
		if(slotType == eShipSlotType.back) z *= -1;
		Vector3 ofs = offsets[(int)slotType];
		// For example, side_A has an offset of 0.5 in x and a size of 30, which centres the box at
		// x 15, so it spans from the slot origin to 30.
		ofs.x *= dim.x;
		ofs.y *= dim.y;
		ofs.z *= dim.z;

		// Drawing happens in the slot's local space, and the matrix is reset afterwards so other
		// gizmos are not affected.
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube(ofs, dim);

		Gizmos.color = Color.red;
		Gizmos.DrawLine(new Vector3(5, 0, 0), new Vector3(-5, 0, 0));

		// Front and back slots with no damaged wall assigned also get a tall red line pointing up.
		if(damagedWall == null && slotType <= eShipSlotType.back) Gizmos.DrawLine(new Vector3(0, 0, 0), new Vector3(0, 100, 0));

		Gizmos.color = Color.green;
		Gizmos.DrawLine(new Vector3(0, 5, 0), new Vector3(0, -5, 0));
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(new Vector3(0, 0, 5), new Vector3(0, 0, -5));

		Gizmos.matrix = Matrix4x4.identity;
	}
}
