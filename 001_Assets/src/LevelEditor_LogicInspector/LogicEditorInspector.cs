/*
 * Base for logic-node inspectors. Edits set dirty flags, which are merged, sent once to
 * LogicEditorManager for the current node when the inspector is disabled, and then cleared. Find
 * maps a type to the most recently listed inspector able to inspect it, and the generic subclass
 * ties InspectingType to a LogicAction type.
 */
using UnityEngine;
using UI;
using System;
using LevelEditor;

namespace LevelEditor
{
    public class LogicEditorInspector : LevelEditorInspector
    {
        NodeDirtyFlags dirtyFlags = NodeDirtyFlags.None;

        protected virtual Type InspectingType
        {
            get;
        }

        protected void SetDirty()
        {
            SetDirty(NodeDirtyFlags.Normal);
        }

        protected void SetDirty(NodeDirtyFlags flags)
        {
            // Flags are OR-ed together, so several edits before closing are reported in a single
            // AlterChange call.
            dirtyFlags |= flags;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (dirtyFlags != NodeDirtyFlags.None && LogicEditorManager.IsValid())
                LogicEditorManager.AlterChange(LogicEditorManager.CurrentNode, dirtyFlags);

            dirtyFlags = NodeDirtyFlags.None;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            dirtyFlags = NodeDirtyFlags.None;
        }

        public static LogicEditorInspector Find(Type type)
        {
            // Searches from the end of the list, so later inspectors win. An inspector for a base
            // type also matches a derived type.
            for (int i = inspectors.Count - 1; i >= 0; i--)
            {
                if (inspectors[i] is LogicEditorInspector nodeInspector)
                {
                    if (nodeInspector.InspectingType != null && nodeInspector.InspectingType.IsAssignableFrom(type))
                        return nodeInspector;
                }
            }

            return null;
        }
    }

    public class LogicEditorInspector<T> : LogicEditorInspector where T : LogicAction
    {
        [SerializeField] TextMesh tmTitle;

        protected T action;

        protected sealed override Type InspectingType
        {
            get { return typeof(T); }
        }

        public override void Show(object obj)
        {
            base.Show();
            action = (T)obj;

            tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(action);
        }
    }
}
