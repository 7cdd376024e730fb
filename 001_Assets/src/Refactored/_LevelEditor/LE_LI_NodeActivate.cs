/*
 * Inspects a node activation action. A checkbox sets whether the target node is enabled or
 * disabled, and the description, node line colors and dirty flag follow each change.
 */
using System;
using UI;
using UnityEngine;

namespace LevelEditor
{
    class LE_LI_NodeActivate: LogicEditorInspector
    {
        [SerializeField]
        TextMesh desc;
        [SerializeField]
        TextMesh tmTitle;
        [SerializeField]
        MUI_Checkbox cb;

        A_Node_Activate action;

        protected override Type InspectingType
        {
            get
            {
                return typeof(A_Node_Activate);
            }
        }

        public override void Show(object obj)
        {
            base.Show();
            action = (A_Node_Activate)obj;

            tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(action);

            // The checkbox is set from the stored value before the description is drawn.
            cb.Set(action.setTo);
            Repaint();
        }

        private void Repaint()
        {
            if(action.setTo)
            {
                desc.text = Trl.Get("tEnableNode");
            }
            else
            {
                desc.text = Trl.Get("tDisableNode");
            }
        }

        public void StateChanged(bool state)
        {
            // Checkbox handler: store the state, recolor the node's lines to show it, refresh the
            // text and mark dirty.
            action.setTo = state;

            LogicNodeDrawer.UpdateNodeLinesColor(action.Node);

            Repaint();
            SetDirty();
        }
    }
}
