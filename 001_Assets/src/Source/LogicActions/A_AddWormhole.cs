/*
 * Links two star systems with a wormhole and places a wormhole location in each, 500 beyond that
 * system's far orbit and facing the other system. FixWormholeCollisions moves each facing angle
 * away from wormhole locations already in that system. It uses GetAngleDistance to measure the gap
 * as a chord.
 */
using UnityEngine;
using LevelEditor;
using Unity.Mathematics;
public class A_AddWormhole : MonoBehaviour, ILogicAction, ILogicEntity
{
	public string system_A_ID;
	public string system_B_ID;
	
	public string location_A_ID;
	public string location_B_ID;
	
	public LogicEditorNode Node	{get;}
	
	public void NodeRemoved() {}

	public void LogicAction_Execute()
	{
		StarSystem system_A = SpaceMap.GetStarSystem(system_A_ID);
		StarSystem system_B = SpaceMap.GetStarSystem(system_B_ID);
		
		// Both systems must exist; if either is missing, nothing is added, not even the Wormhole
		// record.
		if(system_A == null)
		{
		    Debug.LogError("AddWormhole - StarSystem not found: "+ system_A_ID, gameObject);
		    return;
		}
		if(system_B == null)
		{
		    Debug.LogError("AddWormhole - StarSystem not found: "+ system_B_ID, gameObject);
		    return;
		}
	   
	   SpaceMap.AddWormhole( new Wormhole( system_A_ID, system_B_ID, location_A_ID, location_B_ID));

		// delta points from B to A, so B faces along dir, toward A, and A gets dir + 180, toward
		// B.
		Vector3 delta = system_A.GetPosition() - system_B.GetPosition();
		float dir = math.degrees( math.atan2( delta.z, delta.x));

		float pointingDir_A = dir + 180;
		float pointingDir_B = dir;

		
		FixWormholeCollisions( system_A, ref pointingDir_A);
		FixWormholeCollisions( system_B, ref pointingDir_B);

		system_A.AddSpaceLocation( 
			new SpaceLocation( location_A_ID, system_A.GetFarObitDistance()+500, pointingDir_A, eSpaceLocationIcon.wormhole, 2, eLocation.space));
		
		system_B.AddSpaceLocation( 
			new SpaceLocation( location_B_ID, system_B.GetFarObitDistance()+500, pointingDir_B, eSpaceLocationIcon.wormhole, 2, eLocation.space));
	}

	void FixWormholeCollisions( StarSystem ss, ref float angle)
	{
		float r = ss.GetFarObitDistance()+500;
		
		foreach(SpaceLocation lo in ss.loc)
			if( lo.icon == eSpaceLocationIcon.wormhole)
			{
				float dot;
				float dist = GetAngleDistance( r, angle, math.degrees( lo.angle), out dot);
				if( dist > 2000) continue;

				// Each nearby wormhole pushes the angle by twice the angle that half the missing
				// gap subtends at radius r. Example: r = 3000 and dist = 1000 give 2·atan2(500,
				// 3000) ≈ 18.9 degrees.
				angle += math.degrees( math.atan2( (2000-dist)*0.5f, r))*2*math.sign(dot);
			}
	}
	float GetAngleDistance( float distance, float angleFrom, float angleTo, out float dot )
	{
		// math.sincos yields sine then cosine, so each point is the unit vector (cos, sin) of its
		// angle. The return value is the chord length on a circle of radius distance, and dot is
		// the cosine of the angle between the two points.
		math.sincos( math.radians(angleFrom), out float x1, out float z1);
		math.sincos( math.radians(angleTo), out float x2, out float z2);
		var p1 = new float2( z1, x1);
		var p2 = new float2( z2, x2);
		dot = math.dot( p1, p2);
		return math.distance( p1, p2) * distance;
	}

	public string ValidateData()
	{
		if (string.IsNullOrEmpty(system_A_ID) || string.IsNullOrEmpty(system_B_ID) 
			|| string.IsNullOrEmpty(location_A_ID) || string.IsNullOrEmpty(location_B_ID))
			return Trl.Get("tEditorError_AddWormholeNotDefined");
        return "";
	}

}
