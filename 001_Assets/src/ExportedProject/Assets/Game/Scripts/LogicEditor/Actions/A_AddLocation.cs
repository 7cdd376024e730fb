/*
 * Logic action that places a location next to a parent location in the default star system, offset
 * according to the last decimal digit of the location value; Save and Load use id;parent;value
 * text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LevelEditor;

public class A_AddLocation : MonoBehaviour, ILogicAction, ILogicEntity, ILogicNodeSerializable
{
    public string  id;
    public eLocationOn location = eLocationOn.surface_mars;
	public string parentLocationID;
	static readonly float[] offsetDist = new float[] { -0.5f, 0, 0, 1, 0 };
	static readonly float[] offsetAngle = new float[] { 0, 1, -1, 0, 0 };

    public LogicEditorNode Node { get; }

    public void LogicAction_Execute()
    {
		SpaceLocation parent = SpaceMap.GetDefaultStarSystem().GetLocation(parentLocationID);
		if (parent == null) {
			Debug.Log (id + " not fopund location " + parentLocationID, gameObject);
			return;
		}
		// The digit indexes the five-entry offset tables; for example digit 1, with parent scale
		// 1.5 and distance 2000, adds 0 to the distance and 1*1.5*5000/2000 = 3.75 to the angle.
		int i = (int)location % 10;

		float scale = Mathf.Clamp (parent.scale, 1, 2);
		float dist = offsetDist [i] * scale * 75;
		float ang = offsetAngle [i] * scale * 5000 / parent.distance;

		// parent.angle is multiplied by 180/π, turning radians into degrees before ang is added.
		SpaceMap.GetDefaultStarSystem().AddSpaceLocation(new SpaceLocation(id, parent.distance + dist, parent.angle * 180 / Mathf.PI + ang, eSpaceLocationIcon.none, 1, (eLocation) location, false));
    }

    public string ValidateData()
    {
        string s = "";

		string idError = LogicManager.CheckData_ID(id);
		if (idError.Length > 0)
			s += (s.Length > 0 ? "\n" : "") + idError;

		if (string.IsNullOrEmpty(parentLocationID))
			s += (s.Length > 0 ? "\n" : "") + Trl.Get("tEditorError_NotAssignedLocation");

        return s;
    }

    public void NodeRemoved()
    {
    }

	public string Save()
	{
		return id + ';' + parentLocationID + ';' + ((int)location).ToString();
	}

	public void Load(string save)
	{
		// Expects at least three fields, so an id containing ';' shifts them.
		string[] ss = save.Split (';');
		id = ss [0];
		parentLocationID = ss [1];
		location = (eLocationOn)int.Parse(ss[2]);
	}
}
