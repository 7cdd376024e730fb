/*
 * Adds a ring of the chosen type to the location whose ID is planetID in the default star system;
 * the editor rejects an empty planetID.
 */
using UnityEngine;
using LevelEditor;

public class A_AddPlanetRing : MonoBehaviour, ILogicAction, ILogicEntity
{
    public string planetID;
    public eRing type = eRing.saturn;

	public LogicEditorNode Node	{get;}

	public string ValidateData()
	{
		if (string.IsNullOrEmpty(planetID))
			return Trl.Get("tEditorError_NotAssignedPlanet");
		return "";
	}
	
    public void LogicAction_Execute()
    {
        SpaceMap.GetDefaultStarSystem().GetLocation( planetID).AddRing( type);
    }
    
    public void NodeRemoved() {}
    
}
