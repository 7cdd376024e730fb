/*
 * Inspects jumpgate actions that pick a jumpgate from an embedded list and set a number on it. The
 * abstract base casts the object, fills the list with every created jumpgate and shows the current
 * choice. Each subclass then keeps a typed reference to the same action and repaints its own
 * value. Parts are floored at zero, while progress is clamped to 0..100 and shown as a percent.
 */
using UnityEngine;
using System;
using Unity.Mathematics;

namespace LevelEditor
{
    public abstract class LE_LI_JumpgateSet: LogicEditorInspector
    {
        [SerializeField]
        protected TextMesh tmTitle;
        [SerializeField]
        protected TextMesh tmName;
        [SerializeField]
        protected TextMesh tmCount;
        [SerializeField]
        LE_LI_LogicList list;
        [SerializeField]
        protected UI.Button[] btnSubs;
        [SerializeField]
        protected UI.Button[] btnAdds;

        /// <summary>
        /// The same object as each subclass's typed action field, seen through its identifier.
        /// </summary>
        ILogicNodeIdentifying action;
        protected LogicEditorNode node;

        public abstract void Add(int count);

        public override void Show(object obj)
        {
            Show();

            action = (ILogicNodeIdentifying)obj;

            // The node is taken from the object as a LogicAction and used for the title.
            node = (obj as LogicAction).Node;

            this.tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(node);

            BuildList();

            Repaint();
        }

        private void Repaint()
        {
            // Resolves the chosen jumpgate from the action's identifier. When none is found, the
            // label prompts and no list row is marked.
            A_CreateJumpgate go = LogicEditorManager.GetItem<A_CreateJumpgate>(LogicHelper.GetIndexedIdentifiable(action));
            if (go != null) { 
                tmName.text = go.Name;
                list.SetActiveItem(go);
            }
            else { 
                tmName.text = Trl.Get("tChooseJumpgate");
            }

            list.Show();
        }

        private void BuildList()
        {
            // Lists every A_CreateJumpgate with no title or filter, sorted by name ignoring case
            // in the current culture.
            list.Show(typeof(A_CreateJumpgate), string.Empty, null, StringComparer.CurrentCultureIgnoreCase);
            list.onSelect = (id) =>
            {
                // A pick stores the id and repaints only the jumpgate part, leaving the count
                // untouched.
                action.Identifying = id;
                SetDirty();
                Repaint();
            };
        }
    }

    public class LE_LI_JumpgateSetParts : LE_LI_JumpgateSet
    {
        A_JumpgateSetParts action;

        protected override Type InspectingType
        {
            get
            {
                return typeof(A_JumpgateSetParts);
            }
        }

        public override void Show(object obj)
        {
            // The base shows and repaints the jumpgate part first. This field is set afterwards,
            // so this Repaint must run after base.Show.
            base.Show(obj);

            action = (A_JumpgateSetParts)obj;

            Repaint();
        }

        private void Repaint()
        {
            tmCount.text = action.parts.ToString();

            for(int i = 0; i < btnSubs.Length; ++i)
            {
                // Subtract buttons are off at 0 parts.
                btnSubs[i].Toggle(action.parts > 0);
            }
        }

        public override void Add(int count)
        {
            // Floors at zero: 1 with count -3 stores 0.
            action.parts = math.max(0, action.parts + count);

            Repaint();
            SetDirty();
        }
    }

    public class LE_LI_JumpgateSetProgress: LE_LI_JumpgateSet
    {
        A_JumpgateSetProgress action;

        protected override Type InspectingType
        {
            get
            {
                return typeof(A_JumpgateSetProgress);
            }
        }

        public override void Show(object obj)
        {
            base.Show(obj);

            action = (A_JumpgateSetProgress)obj;

            Repaint();
        }

        private void Repaint()
        {
            // Shown as a percent, so 40 reads "40%".
            tmCount.text = action.progress.ToString() + "%";

            for (int i = 0; i < btnSubs.Length; ++i)
            {
                btnSubs[i].Toggle(action.progress > 0);
            }

            for (int i = 0; i < btnAdds.Length; ++i)
            {
                btnAdds[i].Toggle(action.progress < 100);
            }
        }

        public override void Add(int count)
        {
            // Clamped to 0..100: 98 with count 5 stores 100.
            action.progress = math.clamp(action.progress + count, 0, 100);

            Repaint();
            SetDirty();
        }
    }
}
