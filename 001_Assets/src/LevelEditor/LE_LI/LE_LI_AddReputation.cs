/*
 * Edits a reputation-change action in the logic editor: a nation picker and add/subtract buttons
 * that keep the amount between -100 and 100. Show binds the action passed in, and every edit
 * writes to that action, repaints and then marks the inspector dirty. Picking a nation hides this
 * inspector and hands control to the shared logic list, which calls back into SetNation or Show.
 */
using System;
using UnityEngine;
using UI;
using Unity.Mathematics;

namespace LevelEditor
{
  class LE_LI_AddReputation : LogicEditorInspector
  {    
    [SerializeField]
    private TextMesh tmTitle;
    [SerializeField]
    private TextMesh tmNation;
    [SerializeField]
    private TextMesh tmCount;
    [SerializeField]
    private Button btnPickNation;
    [SerializeField]
    private Button[] btnSubs;
    [SerializeField]
    private Button[] btnAdds;
      
    private A_AddReputation action;
    private LogicEditorNode node;

    protected override Type InspectingType
    {
      get
      {
        return typeof (A_AddReputation);
      }
    }

    public override void Show (object e)
    {
      base.Show();

      action = (A_AddReputation) e;
      node = action.Node;
      tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(node);
      Repaint();
    }

    /// <summary>
    /// Fills the labels from the action's current values. eNation.num counts as "no nation chosen
    /// yet", so the picker shows a prompt and a plus icon.
    /// </summary>
    private void Repaint ()
    {
      var nation = action.nation;
      var amount = action.amount;
            
      if (nation != eNation.num)
      {
        tmNation.text = Nations.GetName(nation);
        btnPickNation.SetIcon(LogicIcons.EditorMain.Find);
      }
      else
      {
        tmNation.text = Trl.Get("tChooseNation");
        btnPickNation.SetIcon(LogicIcons.EditorMain.Plus);
      }
        
      tmCount.text = Trl.GetFormat("tReputationAmount", amount.ToString());

      // The subtract buttons turn off at the lower limit and the add buttons at the upper one. At
      // amount -100 every subtract button is disabled.
      for (var i = 0; i < btnSubs.Length; i++)
      {
        btnSubs[i].Toggle(amount > -100);
      }

      for (var i = 0; i < btnAdds.Length; i++)
      {
        btnAdds[i].Toggle(amount < 100);
      }

    }

    internal void ChooseNation ()
    {
      Hide();
      var lList = LevelEditorInspector.Find<LE_LI_LogicList>();
      lList.Show(typeof(LogicNationName), Trl.Get("tChooseNation"), null);    
      lList.onClose = Show;
      lList.onSelect = SetNation;
    }
    
    private void SetNation(string id)
    {
      var nationLI = LogicEditorManager.GetItem<LogicNationName>(id);
      action.nation = nationLI.nation;
      Repaint();
      SetDirty();
    }

    /// <summary>
    /// The new amount is clamped to the range, so 95 plus 10 gives 100 and -98 minus 5 gives -100.
    /// </summary>
    internal void Add (int count)
    {
      action.amount = math.clamp(action.amount + count, -100, 100);
      Repaint();
      SetDirty();
    }
  }
}
