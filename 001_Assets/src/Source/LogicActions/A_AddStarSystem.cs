/*
 * Registers a new star system on the space map, built from the editor fields.
 */
using UnityEngine;
using LevelEditor;

public class A_AddStarSystem : MonoBehaviour, ILogicAction, ILogicEntity
{
	public string id = "";
	public string systemName = "";
	public float scale = 1;
  public Color starColor;
  public Vector3 position;
  public float farOrbit;

	public LogicEditorNode Node	{get;}

	public void NodeRemoved() {}
	
	public void LogicAction_Execute()
	{
		SpaceMap.AddStarSystem( new StarSystem( id, systemName, scale, starColor, position, farOrbit));
	}
	
	public string ValidateData()
    {
		// Each failed check appends its message on a new line, so one call can report several
		// problems. An empty id yields both the not-assigned message and whatever CheckData_ID
		// returns for it.
		string str = "";
        if (string.IsNullOrEmpty(id))
            str += (str.Length > 0 ? "\n" : "") + Trl.Get("tEditorError_NotAssignedID");

		string isValid = LogicManager.CheckData_ID(id);
		if(isValid.Length>0)
           str += (str.Length > 0 ? "\n" : "") + isValid;
           
        if (string.IsNullOrEmpty(systemName))
            str += (str.Length > 0 ? "\n" : "") + Trl.Get("tEditorError_NotAssignedName");
   
		isValid = LogicManager.CheckData_Name(systemName);
		if(isValid.Length>0)
           str += (str.Length > 0 ? "\n" : "") + isValid;
   
        return str;
    }
	
}
