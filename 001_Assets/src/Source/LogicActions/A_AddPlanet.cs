/*
 * Places a planet in the default star system, plus three unlabeled orbit locations next to it that
 * are derived from the planet's distance, angle and scale. LogicAction_Execute does all the
 * run-time work. ValidateData, Save and Load serve the level editor, and Save and Load share a
 * six-field semicolon format.
 */
using System;
using UnityEngine;
using LevelEditor;

public class A_AddPlanet : MonoBehaviour, ILogicAction, ILogicEntity, ILogicNodeSerializable
{
    public string id;
    public float distance = 1000;
    public float angle = 30;
    
    public eSpaceLocationIcon icon;
    public float scale = 1;

    public bool showOrbit;

	public LogicEditorNode Node	{get;}

    public void NodeRemoved() {}
    
    public void LogicAction_Execute()
    {
        // The clamp writes back into the field, so after one run distance stays within 1000–10000
        // and every offset below uses the clamped value.
        distance = Mathf.Clamp( distance, 1000, 10000);
        StarSystem system = SpaceMap.GetDefaultStarSystem();
        if (system == null)
        {
            Debug.LogError("not found star system "+SpaceMap.defaultStarSystemID+" planet: "+id, gameObject);
            return;
        }
      system.AddSpaceLocation( new SpaceLocation( id, distance, angle, icon, scale, eLocation.planet, showOrbit)); 
      
      // Scales under 1 are raised to 1, so small planets still get the full orbit spacing.
      // Example: scale 1 and distance 1500 give the lo orbit at 1350 with the same angle, the
      // orbit at 1575 with angle +5, and the hi orbit at 1575 with angle −6.
      float oloScale = scale;
      if(oloScale<1) oloScale = 1;
      
      float offset = -150 * oloScale;
      float angleOffset = 0;
      SpaceMap.GetDefaultStarSystem().AddSpaceLocation( new SpaceLocation( id+"_lo", distance+offset, angle+angleOffset, eSpaceLocationIcon.none, 1, eLocation.lo_orbit));
      
      offset = 75 * oloScale;
      angleOffset = 7500 * oloScale /(distance);
      SpaceMap.GetDefaultStarSystem().AddSpaceLocation( new SpaceLocation( id+"_o", distance+offset, angle+angleOffset, eSpaceLocationIcon.none, 1, eLocation.orbit));
      // offset is still 75 * oloScale here, so the hi orbit has the same distance as the orbit and
      // differs only in angle.
      angleOffset = -9000 * oloScale /(distance);
      
      SpaceMap.GetDefaultStarSystem().AddSpaceLocation( new SpaceLocation( id+"_ho", distance+offset, angle+angleOffset, eSpaceLocationIcon.none, 1, eLocation.hi_orbit));
    }
    
	public string ValidateData()
	{
        return LogicManager.CheckData_ID(id);
	}

    public string Save()
    {
        return id + ";" + distance.ToString()+";" + angle.ToString() + ";" + ((int)icon).ToString() + ";" +scale.ToString() + ";" + (showOrbit?"1":"0") ;
    }
    public void Load(string save)
    {
        // Fields follow Save's order: id, distance, angle, icon as int, scale, showOrbit as 0 or
        // 1. A string with fewer than six parts throws on indexing.
        string[] data = save.Split(';');
        id = data[0];
        distance = GameExtensions.ParseFloat( data[1]);
        angle = GameExtensions.ParseFloat(data[2]);
        icon = (eSpaceLocationIcon)int.Parse(data[3]);
        scale = GameExtensions.ParseFloat(data[4]);
       showOrbit = int.Parse(data[5])==0 ?false:true;
	}
}
