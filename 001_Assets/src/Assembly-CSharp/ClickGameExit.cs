/*
 * Picks the level editor scene when a project is under test, else the menu, before the base click
 * runs.
 */
using LevelEditor;
using UnityEngine;

class ClickGameExit : MUI_click_LoadScene_Fade
{
    protected override void Click()
    {
        if (Project.IsTesting)
        {
            sceneName = "LevelEditor";
        }
        else
        {
            sceneName = "menu";
        }

        base.Click();
    }
}
