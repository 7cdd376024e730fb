/*
 * Removes count units of a ware from the player's cargo. eWare.num marks an unassigned ware. The
 * save format is "wareInt;count".
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_RemovePlayerCargo : LogicAction, ILogicNodeSerializable, ILogicNodeDisplayName
{
    public eWare ware = eWare.num;
    public int count = 0;

    public string[] DisplayName
    {
        get
        {
            // Shows the ware name and count in the editor.
            return new[]{
                Ware.GetWareName(ware),
                count.ToString()
            };
        }
    }

    public override string ValidateData()
    {
        return ware == eWare.num ? Trl.Get("tEditorError_NotAssignedWare") : "";
    }

    public override void LogicAction_Execute()
    {
        // The count is passed through as stored; it is not validated.
        PlayerCargoHelper.RemoveWare(ware, count);
    }

    public string Save()
    {
        return string.Format("{0};{1}", (int)ware, count);
    }

    public void Load(string save)
    {
        var arr = save.Split(';');
        ware = (eWare)(int.Parse(arr[0]));
        count = int.Parse(arr[1]);
    }


}
