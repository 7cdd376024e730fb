/*
 * Edits a comparator condition that pairs a jumpgate id with a progress value kept between 0 and
 * 100, read and written through GetData and SetData. ChooseJumpgate hands over to the shared logic
 * list. The list returns a pick to SetJumpgate, or reopens this inspector on close.
 */
using UnityEngine;
using Unity.Mathematics;

namespace LevelEditor
{
    class LE_LI_JumpgateProgressComparator : LE_LI_Comparator
    {
        #region Serialized members

        [SerializeField]
        TextMesh tmName;
        [SerializeField]
        TextMesh tmCount;
        [SerializeField]
        UI.Button btnName;
        [SerializeField]
        UI.Button[] btnAdds;

        #endregion

        protected override void Repaint()
        {
            string id;
            int count;

            condition.GetData(out id, out count);

            // With no id yet, the label prompts and the button shows a plus; otherwise it shows
            // the jumpgate's name and a find icon.
            if (string.IsNullOrEmpty(id))
            {
                tmName.text = Trl.Get("tChooseJumpgate");
                btnName.SetIcon(LogicIcons.EditorMain.Plus);
            }
            else
            {
                tmName.text = LogicEditorManager.GetItem<A_CreateJumpgate>(id).Name;
                btnName.SetIcon(LogicIcons.EditorMain.Find);
            }

            tmCount.text = count.ToString();

            for (int i = 0; i < btnAdds.Length; ++i)
            {
                // Add buttons are disabled once the value reaches the upper bound of 100.
                btnAdds[i].Toggle(count < 100);
            }

            Repaint(count);
        }

        internal void ChooseJumpgate()
        {
            Hide();

            LE_LI_LogicList list = LevelEditorInspector.Find<LE_LI_LogicList>();
            list.Show(typeof(A_CreateJumpgate), Trl.Get("tChooseJumpgate"));
            // Closing the list without a pick brings this inspector back.
            list.onClose = Show;
            list.onSelect = SetJumpgate;
        }

        private void SetJumpgate(string id)
        {
            int count;
            string oldId;

            condition.GetData(out oldId, out count);

            // Only the id changes; the count read here is written back as is.
            condition.SetData(id, count);

            Repaint();
            SetDirty();
        }

        protected override void Add(int count)
        {
            string id;
            int amount;

            condition.GetData(out id, out amount);

            // Kept within 0..100: 95 with count 10 stores 100, and 3 with count -5 stores 0.
            // base.Add still gets the raw count.
            amount = math.clamp(amount + count, 0, 100);

            condition.SetData(id, amount);

            base.Add(count);
        }
    }
}
