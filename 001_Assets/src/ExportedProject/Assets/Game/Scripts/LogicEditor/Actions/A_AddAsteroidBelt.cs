/*
 * Logic action that adds an asteroid belt at angle 0, with an empty id, to the default star
 * system; Save and Load store only the distance.
 */
using UnityEngine;
using LevelEditor;

public class A_AddAsteroidBelt : MonoBehaviour, ILogicAction, ILogicEntity, ILogicNodeSerializable
{
	public float distance = 1000;
	public LogicEditorNode Node { get; }

	public void LogicAction_Execute()
	{
		// The clamp is written back to the field, so 500 becomes 1000, and that is the value Save
		// later stores.
		distance = Mathf.Clamp( distance, 1000f, 10000f );
		StarSystem ss = SpaceMap.GetDefaultStarSystem();

		if ( ss == null) 
		{
		    Debug.LogError("not found star system " + SpaceMap.defaultStarSystemID + " add asteroid belt");
		    return;
		}

		ss.AddSpaceLocation(new SpaceLocation("", distance, 0, eSpaceLocationIcon.none, 1, eLocation.asteroidsBelt, false));
	}
	
	public string ValidateData()
	{
		return "";
	}

	public void NodeRemoved()
	{
	}

	public string Save()
	{
		return distance.ToString();
	}

	public void Load(string save)
	{
		distance = save.ParseFloat();
	}
}
