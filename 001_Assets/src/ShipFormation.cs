using UnityEngine;

/// <summary>
/// One formation exists per side: one for enemies and one shared by every other party. Register
/// creates it lazily from the SHIPS/Formation resource. It hands each ship a predefined slot and a
/// track offset by that ship's distance from the track.
/// </summary>
public class ShipFormation : MonoBehaviour
{	
	public Transform[] pos;
	public float moveSpeed = 20.0f;
	public float turnSpeed = 3.0f;
	
	static ShipFormation instanceFriend;
	static ShipFormation instanceEnemy;
	static ShipFormation instance;

	private TrackBoat track;

	private int shipsNum;
	private Vector3[] trackPos;
	private float trackLength;

	public void Init(eParty party)
	{
		// deactivate all predefined positions
		foreach(Transform t in pos) {
			t.gameObject.SetActive(false);
		}

		// find track for party
		TrackBoat[] tracks;
		// The first TrackBoat flagged for the party wins. A non-enemy party takes a track marked
		// ourShip.
		tracks = (TrackBoat[])GameObject.FindObjectsOfType(typeof(TrackBoat));
		if (tracks!=null && tracks.Length > 0) {
			foreach (TrackBoat t in tracks) {
				if (t.enemyShip && party == eParty.enemy) {
					track = t;
					break;
				}
				if (t.ourShip && party != eParty.enemy) {
					track = t;
					break;
				}
			}
		}
		// Without a track, trackPos stays null and trackLength 0. RegisterInt then places ships in
		// slots but gives them no track.
		if (track == null) {
			return;
		}
		
		// position on the track
		Transform point = track.FindNearestNode(transform);
		Vector3 trackNodePos = point.transform.position;
		// Height is forced to zero whatever the node height is.
		trackNodePos.y = 0.0f;
		transform.position = trackNodePos;
		point = track.GetNextNode(point);
		transform.LookAt(point);
		
		// calculate track nodes positions
		trackPos = GetTrackNodesPos();
		trackLength = GetTrackLength(trackPos);
	}
	
	// calculate constant positions of nodes on the formation track are based on real nodes positions
	public Vector3[] GetTrackNodesPos()
	{
		if (track == null) {
			return new Vector3[] {};
		}
		
		// initial nodes positions matching wayfinding
		Vector3[] formationPos = new Vector3[track.point.Length];
		Transform point = track.FindNearestNode(transform);
		// Walks track.point.Length steps from the nearest node, so entry 0 is the node nearest the
		// formation. The rest follow GetNextNode order.
		for (int n=0; n<track.point.Length; n++) {
			formationPos[n] = point.position;
			point = track.GetNextNode(point);
		}
		return formationPos;
	}
	
	// calculate length of track in meters
	public float GetTrackLength(Vector3[] pos)
	{
		float length = 0.0f;
		
		for (int n=0; n<pos.Length; n++) {
			// The loop is closed: the last node links back to the first. For example, a square of
			// side 10 gives 40.
			length += (pos[n] - pos[(n+1) % pos.Length]).magnitude;
		}
		
		return length;
	}
	
	// the track starts as a line that is perpendicular to the entering ship on the node[0]
	// the rest if the track goes in the direction to the nodes[1] and so on keeping the offset
	public Vector3[] GetOffsetedTrackNodesPos(Vector3 shipPos)
	{
		// Needs at least two track nodes, because trackPos[1] is read.
		Vector3[] formationPos = new Vector3[trackPos.Length];
		
		// track direction vector
		Vector3 trackDir = trackPos[1] - trackPos[0];
		trackDir.Normalize();
		
		// nearest point to the ship on the track segment
		Vector3 v = shipPos - trackPos[0];
		float x = Vector3.Dot(v, trackDir);
		
		// normal offset from the track that equals the dist from track to the ship
		// the normal has the same direction of rotation as the enetring ship
		float normOffset = (trackPos[0] + trackDir * x - shipPos).magnitude;
		// The sign of the cross product puts the offset on the side of the track the ship is on.
		normOffset = normOffset * Mathf.Sign(Vector3.Dot(Vector3.Cross(trackDir, v), Vector3.up));
		
		for (int n=0; n<trackPos.Length; n++) {
			Vector3 p1 = trackPos[n>0 ? n-1 : trackPos.Length-1];
			Vector3 p2 = trackPos[n];
			Vector3 p3 = trackPos[n<trackPos.Length-1 ? n+1 : 0];
			Vector3 v1 = (p1-p2).normalized;
			Vector3 v2 = (p3-p2).normalized;
			// v3 bisects the corner. On a straight run v1 + v2 is zero, which normalizes to zero,
			// so that node is not offset.
			Vector3 v3 = (v1 + v2).normalized;
			formationPos[n] = p2 + v3 * normOffset;
		}
		return formationPos;
	}
	
	public void RegisterInt(Ship ship)
	{
		if (shipsNum >= pos.Length) {
			return;
		}
		
		// position the ship & unregister a slot in the formation
		ship.transform.position = pos[shipsNum].position;
		ship.transform.rotation = pos[shipsNum].rotation;
		// Each slot is used once and then destroyed. shipsNum points at the next free slot, and
		// ships beyond pos.Length are ignored.
		Destroy(pos[shipsNum].gameObject);
		
		// give track to the ship for formation compacting
		if (track!=null) {
			Vector3[] shipPos = GetOffsetedTrackNodesPos(ship.transform.position);
			// Speed scales with the lane length. For example, a base loop of 400 and an offset
			// loop of 440 turn moveSpeed 20 into 22, so outer lanes keep pace.
			float compactOffset = GetTrackLength(shipPos) / trackLength;
			ship.InitTrack(shipPos, moveSpeed * compactOffset, turnSpeed);
		}
		
		shipsNum ++;
	}

	static void InitInstance(Ship ship)
	{
		if (ship.GetHull().party == eParty.enemy && instanceEnemy == null) {
			GameObject go = Instantiate(Resources.Load("SHIPS/Formation")) as GameObject;
			instanceEnemy = go.GetComponent<ShipFormation>();
			instanceEnemy.transform.position = ship.transform.position;
			instanceEnemy.Init(eParty.enemy);
		}
		if (ship.GetHull().party != eParty.enemy && instanceFriend == null) {
			GameObject go = Instantiate(Resources.Load("SHIPS/Formation")) as GameObject;
			instanceFriend = go.GetComponent<ShipFormation>();
			instanceFriend.transform.position = ship.transform.position;
			instanceFriend.Init(eParty.friend);
		}
		// instance is rebound on every call and is only meaningful until the next Register.
		if (ship.GetHull().party == eParty.enemy) {
			instance = instanceEnemy;
		} else {
			instance = instanceFriend;
		}
	}
	
	// make a link of ship with formation
	static public void Register(Ship ship)
	{
		InitInstance(ship);
		if (instance!=null) {
			instance.RegisterInt(ship);
		}
	}
}
