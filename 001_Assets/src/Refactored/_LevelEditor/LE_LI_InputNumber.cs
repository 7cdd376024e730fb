/*
 * Shows and edits an integer stored as the Identifying string of a logic node, with buttons that
 * add a signed count. Show records the node, description and sign rule. Repaint then formats the
 * value and enables or disables the subtract buttons.
 */
using UnityEngine;
using Unity.Mathematics;

namespace LevelEditor
{
    class LE_LI_InputNumber : LogicEditorInspector, IQuestlogInput
    {
        [SerializeField]
        TextMesh title;
        [SerializeField]
        TextMesh text;
        [SerializeField]
        UI.Button[] btnSubs;

        ILogicNodeIdentifying identifying;
        LogicEditorNode node;
        string desc;
        bool allowNegative;

        public Window Show(LogicEditorNode node, string title, string desc, bool allowNegative)
        {
            this.node = node;
            this.desc = desc;
            this.allowNegative = allowNegative;

            this.title.text = title;

            identifying = LogicHelper.GetIdentifying(node);

            Repaint();

            Show();

            return this;
        }

        public Window Show(LogicEditorNode node, ILogicNumberPicker picker)
        {
            if (picker.Title == null)
            {
                // Without a picker title, the node's own name is used as the heading.
                Show(node, node.Name, picker.Desc, picker.AllowNegativeValues);
            }
            else
            {
                Show(node, picker.Title, picker.Desc, picker.AllowNegativeValues);
            }

            return this;
        }

        private void Repaint()
        {
            int amount = 0;
            // A failed parse leaves amount at 0, so an empty or non-numeric value shows as 0.
            int.TryParse(identifying.Identifying, out amount);
            text.text = Trl.GetFormat(desc, amount.ToString());

            for (int i = 0; i < btnSubs.Length; ++i)
            {
                // Subtract buttons are enabled when negatives are allowed; otherwise they are
                // enabled only while amount is above 0.
                btnSubs[i].Toggle(allowNegative || (!allowNegative && amount > 0));
            }
        }

        internal void Add(int count)
        {
            int amount = 0;
            int.TryParse(identifying.Identifying, out amount);

            // The sum is stored as is, with no clamp: "4" with count -1 becomes "3".
            int newAmount = amount + count;

            identifying.Identifying = newAmount.ToString();

            Repaint();

            SetDirty();
        }
    }
}
