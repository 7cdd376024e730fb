/*
 * Sets the default star system by id, as a MonoBehaviour that implements ILogicAction directly
 * rather than deriving from LogicAction. Validation requires a non-empty id, and NodeRemoved does
 * nothing.
 */
using LevelEditor;
using UnityEngine;

public class A_SetDefaultStarSystem : MonoBehaviour, ILogicAction, ILogicEntity
{
    public string id = "";
    public void LogicAction_Execute()
    {
        SpaceMap.SetDefaultStarSystem(id);
    }

    public LogicEditorNode Node
    {
        get;
    }


    public string ValidateData()
    {
        if (string.IsNullOrEmpty(id))
        {
            return Trl.Get("tEditorError_NotAssignedStar");
        }
        return "";
    }

    public void NodeRemoved()
    {

    }
}
