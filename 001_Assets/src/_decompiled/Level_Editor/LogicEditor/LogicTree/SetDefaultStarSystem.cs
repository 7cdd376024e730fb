/*
 * When executed, this logic action passes its id to SpaceMap.SetDefaultStarSystem.
 */
using System;

[Serializable]
public class SetDefaultStarSystem : LogicAction
{
	public string id = "";

	public override void LogicAction_Execute()
	{
		SpaceMap.SetDefaultStarSystem(id);
	}
}
