/*
 * Adds one plain location of locationType, with no icon and scale 1, to the default star system at
 * a clamped distance and angle.
 */
using System;
using UnityEngine;
using LevelEditor;

public class A_AddSpaceLocation : MonoBehaviour, ILogicAction, ILogicEntity, ILogicNodeSerializable
{
    public string id;
    public float distance = 1000;
    public float angle = 30;
    
    public eLocation locationType = eLocation.space; 

	public LogicEditorNode Node	{get;}
    
    public void NodeRemoved() {}
    
    public void LogicAction_Execute()
    {
        // An empty id is logged and nothing is added.
        if(string.IsNullOrEmpty(id))
        {
            Debug.LogError(string.Format("[MEMLEAK] Empty location id of type {0} distance {1} angle {2}", locationType, distance, angle));
            return;
        }
        
        if( id[0] == 'w')   // wormholes
            return;
        
        // The clamp writes back into the field, keeping distance within 1000–10000.
        distance = Mathf.Clamp( distance, 1000, 10000);
        SpaceMap.GetDefaultStarSystem().AddSpaceLocation( new SpaceLocation( id, distance, angle, eSpaceLocationIcon.none, 1, locationType));
    }
    
	public string ValidateData()
	{
        return LogicManager.CheckData_ID(id);
	}

    public string Save()
    {
        // locationType is not part of the save string, so Load leaves it at its current value.
        return id + ";" + distance.ToString()+";" + angle.ToString();
    }
    public void Load(string save)
    {
        string[] data = save.Split(';');
        id = data[0];
        distance = GameExtensions.ParseFloat( data[1]);
        angle = GameExtensions.ParseFloat(data[2]);
        
    }
}
