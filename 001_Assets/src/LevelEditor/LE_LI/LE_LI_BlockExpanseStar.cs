/*
 * Edits an action that blocks or allows expansion to one star system, with a checkbox for the
 * block flag and a star picked by clicking the galaxy map. Choosing a star leaves the logic UI for
 * the level map, and the star-click handler switches back, stores the id and reopens this
 * inspector.
 */
using System;
using UnityEngine;
using UI;

namespace LevelEditor
{
  class LE_LI_BlockExpanseStar : LogicEditorInspector 
  {

    [SerializeField]
    private TextMesh desc;
    [SerializeField]
    private TextMesh tmTitle;
    [SerializeField]
    private TextMesh tmStar;
    [SerializeField]
    private MUI_Checkbox cb;

    [SerializeField]
    private Button btnStar;

    A_BlockExpanseStar action;

    protected override Type InspectingType
    {
      get
      {
        return typeof (A_BlockExpanseStar);
      }
    }

    public override void Show(object obj)
    {      
      base.Show();
      action = (A_BlockExpanseStar)obj;

      tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(action);
      cb.Set(action.block);

      Repaint();
    }

    /// <summary>
    /// An empty or null starID means no star is set yet, so the picker shows a prompt instead of
    /// looking up a system name.
    /// </summary>
    void Repaint()
    {
      if (String.IsNullOrEmpty(action.starID))
      {
        btnStar.SetIcon(LogicIcons.EditorMain.Plus);
        tmStar.text = Trl.Get("tChooseStar");
      }
      else
      {
        btnStar.SetIcon(LogicIcons.EditorMain.Find);
        tmStar.text = SpaceMap.GetStarSystem(action.starID).GetMyName();
      }

      if (action.block)
      {
        desc.text = Trl.Get("tBlockExpanseCTA");
      }
      else
      {
        desc.text = Trl.Get("tAllowExpanseCTA");
      }
    }

    /// <summary>
    /// The node icon is refreshed as well, because it reflects the block flag.
    /// </summary>
    public void StateChanged(bool state)
    {
      action.block = state;
      action.Node.UpdateIcon();

      Repaint();

      SetDirty();
    }

    /// <summary>
    /// Hides the inspector and shows the galaxy map, then waits for StarClicked through the
    /// manager's OnStarClick event.
    /// </summary>
    internal void ChooseStar()
    {
      Hide();
      LevelEditorManager.SwitchUI(LevelEditorManager.UI.Level);
      LevelEditorManager.SetMapType(LevelEditorManager.MapType.Galaxy);
      LevelEditorManager.OnStarClick += StarClicked;
    }

    void StarClicked(string ssId)
    {
      LevelEditorManager.SwitchUI(LevelEditorManager.UI.Logic);
      action.starID = ssId;

      Repaint();
      Show();

      SetDirty();
    }
  }
}
