/*
 * Draws a straight map path from the start transform to the current quest's target fleet each time
 * the object is enabled. The target is the escort quest's nearest attacker when there is one;
 * otherwise it is the objective fleet nearest the player. The renderer stays hidden when no quest
 * is active, no target exists, or the target is within 0.1 map units of the start. Awake stores
 * the object in the static instance.
 */
using UnityEngine;

public class QuestMapPath : MonoBehaviour {
	public Transform start;
	public Transform destination;
	public static QuestMapPath instance = null;

	void Awake() {
		instance = this;
	}

	void OnEnable() {
		GetComponent<Renderer>().enabled=false;

		if(!Quest.IsQuestActive())
			return;

		Fleet fd = FindQuestFleetNearestToPlayer();
		if(fd == null)
			return;

		destination.localPosition = SpaceMap.Space2Map(fd.GetPosition());
		Vector3 dist=start.localPosition-destination.localPosition;

		if(dist.magnitude<0.1)
			return;
		GetComponent<Renderer>().enabled=true;

		// With three points, the middle point is (p0*1 + p2*1)/2, the plain midpoint.
		int pointsCount=3;
		Vector3[] points = new Vector3[pointsCount];
		points[0]=start.localPosition;
		points[pointsCount-1]=destination.localPosition;
		for(int i=1;i<(pointsCount-1); i++) {
			points[i]=(points[0]*((pointsCount-1)-i)+points[pointsCount-1]*(i))/(pointsCount-1);
		}

		GetComponent<MapPath>().BuildPath(points);
	}

	Fleet FindQuestFleetNearestToPlayer() {
		IQuest q = Quest.GetCurrentQuest();
		if(q is QuestEscort) {
			Fleet f = ((QuestEscort)q).GetMostDangerousFleet();
			if(f != null)
				return f;
		}
		Fleet[] fleets = FleetManager.GetAllFleets();
		Fleet qfr = null;
		float minDist = 10000000f;
		if(fleets != null) {
			foreach(Fleet f in fleets) {
				if(q.IsFleetObjective(f)) {
					float d = f.DistanceTo(Player.spacePosition);
					if(d <= minDist) {
						qfr = f;
						minDist = d;
					}
				}
			}
		}
		return qfr;
	}
}
