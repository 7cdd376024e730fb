/*
 * Marks the campaign finished and saves it. In editor testing it then shows a message and reloads
 * the LevelEditor scene when the message closes; otherwise it loads the "finished" scene.
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_FinishCampaign : LogicAction
{
    public override string ValidateData()
    {
        return "";
    }
    public override void LogicAction_Execute()
    {
        Player.SetFinished();
        Player.Save();

        if (Project.IsTesting)
        {
            Dialogue.Show(Trl.Get("tEditorExecutedFinishCampaign"), (result) => { MUI_click_LoadScene_Fade.LoadScane("LevelEditor", 1.0f, false); });
        }
        else
        {
            MUI_click_LoadScene_Fade.LoadScane("finished", 1.0f, false);
        }
    }
}
