/*
 * Edits the title and description of a note node in the logic editor. Show loads both into input
 * fields, and Save writes them back, flags the node's name as dirty and closes the window.
 */
using UnityEngine;
using System;

namespace LevelEditor
{
  class LE_EditorNoteWindow : LogicEditorInspector
  {
    [SerializeField]
    private MUI_InputText inputTitle;
    [SerializeField]
    private MUI_MultilineInputText inputDesc;

    private LogicEditorNoteNode node;

    protected override Type InspectingType
    {
      get
      {
        return typeof (LogicEditorNoteNode);
      }
    }

    public override void Show (object obj)
    {
      base.Show();
      node = (LogicEditorNoteNode) obj;
      inputTitle.text = node.title;
      inputDesc.SetText (node.desc);
    }

    /// <summary>
    /// Nothing reaches the node until Save runs. Hiding without saving discards the edits.
    /// </summary>
    internal void Save ()
    {
      node.title = inputTitle.GetText();
      node.desc = inputDesc.GetText();

      SetDirty(NodeDirtyFlags.Name);
      Hide();
    }
  }
}
