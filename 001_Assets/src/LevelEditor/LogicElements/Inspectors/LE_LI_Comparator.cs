/*
 * Inspector that shows a LogicCondition's title and comparer and lets the user flip the comparer.
 * Show stores the condition and its node, sets the title when a title mesh exists, then calls the
 * virtual Repaint. The base Repaint does nothing, so subclasses override it and can call
 * Repaint(count) to update the sub buttons and comparer text. ChangeComparator and Add both
 * repaint and then call SetDirty.
 */
using Rewired;
using UI;
using UnityEngine;

namespace LevelEditor
{
    internal class LE_LI_Comparator : LogicEditorInspector, IQuestlogInput
    {
        [SerializeField]
        private TextMesh tmComparator;

        [SerializeField]
        private TextMesh tmTitle;

        [SerializeField]
        private Button btnComparator;

        [SerializeField]
        private Button[] btnSubs;

        protected LogicCondition condition;

        protected LogicEditorNode node;

        public virtual Window Show(LogicCondition condition)
        {
            base.Show();
            this.condition = condition;
            node = condition.Node;
            if (tmTitle != null)
            {
                tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(node);
            }
            Repaint();
            return this;
        }

        protected virtual void Repaint()
        {
        }

        /// <summary>
        /// Needs condition to be set by Show first; sub buttons are toggled with count &gt; 0, so a
        /// count of 0 turns them all off.
        /// </summary>
        protected void Repaint(int count)
        {
            for (int i = 0; i < btnSubs.Length; i++)
            {
                btnSubs[i].Toggle(count > 0);
            }
            tmComparator.text = condition.GetComparerName();
        }

        internal void ChangeComparator()
        {
            // Any comparer other than Greater, including Less, becomes Greater, so repeated calls
            // alternate between Greater and Less.
            if (condition.comparer == LogicCondition.Comparer.Greater)
            {
                condition.comparer = LogicCondition.Comparer.Less;
            }
            else
            {
                condition.comparer = LogicCondition.Comparer.Greater;
            }
            Repaint();
            SetDirty();
        }

        protected virtual void Add(int count)
        {
            Repaint();
            SetDirty();
        }
    }
}
