/*
 * Edits a numeric comparator condition whose number is kept as a string in condition.id, floored
 * at zero on every change.
 */
using UnityEngine;
using Unity.Mathematics;

namespace LevelEditor
{
    class LE_LI_NumberComparator : LE_LI_Comparator
    {
        #region Serialized members

        [SerializeField]
        TextMesh tmCount;

        #endregion

        string desc;

        public Window Show(LogicCondition condition, string desc)
        {
            this.desc = desc;

            base.Show(condition);

            return this;
        }

        protected override void Repaint()
        {
            // An empty id is written back as "0", so the label and every later parse see a number.
            if (string.IsNullOrEmpty(condition.id))
            {
                condition.id = "0";
            }

            tmCount.text = Trl.GetFormat(desc, condition.id);

            int count = 0;
            // A failed parse leaves count at 0.
            int.TryParse(condition.id, out count);

            Repaint(count);
        }

        protected override void Add(int count)
        {
            int id = 0;
            int.TryParse(condition.id, out id);

            // Floors at zero: id "3" with count -5 stores "0", and an unparseable id counts as 0.
            condition.id = math.max(0, id + count).ToString();

            base.Add(count);
        }
    }
}
