/*
 * Logic action that adds an asteroid field with the set id, angle and scale to the default star
 * system; its distance is clamped to 1000–10000 and written back.
 */
using UnityEngine;
using LevelEditor;

public class A_AddAsteroidsField : MonoBehaviour, ILogicAction, ILogicEntity
{
    public string id;
	public float distance = 1000;
	public float angle = 30;
	public float scale = 1;

	public LogicEditorNode Node { get; }

	public void LogicAction_Execute()
	{
        distance = Mathf.Clamp( distance, 1000f, 10000f );
        SpaceMap.GetDefaultStarSystem().AddSpaceLocation(new SpaceLocation(id, distance, angle, eSpaceLocationIcon.asteroids, scale, eLocation.asteroidsField, false));
	}
	
	public string ValidateData()
	{
		return LogicManager.CheckData_ID(id);
	}

	public void NodeRemoved()
	{
	}
}
