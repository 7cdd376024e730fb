/*
 * Comparator inspector for a nation's reputation condition. The nation and amount are read and
 * written only through condition.GetData and SetData. Repaint shows the nation, or a prompt when
 * none is chosen, plus the formatted amount. Picking a nation opens the shared logic list of
 * nation names. Amount buttons clamp the value at zero before the base class applies its own
 * handling.
 */
using Unity.Mathematics;
using UI;
using UnityEngine;

namespace LevelEditor
{
	internal class LE_LI_ReputationComparator : LE_LI_Comparator
	{
		[SerializeField] private TextMesh tmNation;
		[SerializeField] private TextMesh tmCount;
		[SerializeField] private Button btnPickNation;

		protected override void Repaint()
		{
			// eNation.num means no nation is chosen yet.
			condition.GetData(out eNation nation, out int count);

			// nation
			if (nation != eNation.num) {
				tmNation.text = Nations.GetName(nation);
				btnPickNation.SetIcon(LogicIcons.EditorMain.Find);
			} else {
				tmNation.text = Trl.Get("tChooseNation");
				btnPickNation.SetIcon(LogicIcons.EditorMain.Plus);
			}

			// count
			tmCount.text = Trl.GetFormat("tReputationAmount", count.ToString());

			// The count is passed to the base class, which handles its share of the comparator
			// display.
			base.Repaint(count);
		}

		internal void ChooseNation()
		{
			Hide();
			var list = Find<LE_LI_LogicList>();
			list.Show(typeof(LogicNationName), Trl.Get("tChooseNation"));

			list.onClose = Show;

			list.onSelect = SetNation;
		}

		private void SetNation(string id)
		{
			// The selected id is resolved to a LogicNationName entry, and its nation field is
			// stored.
			var name = LogicEditorManager.GetItem<LogicNationName>(id);

			// The current count is read back so that changing the nation keeps the amount
			// unchanged.
			condition.GetData(out eNation nation, out int count);
			condition.SetData(name.nation, count);

			Repaint();
			SetDirty();
		}

		protected override void Add(int count)
		{
			condition.GetData(out eNation nation, out int cur);

			// The amount never goes below zero; for example, 3 plus -10 is stored as 0.
			cur = math.max(0, cur + count);
			condition.SetData(nation, cur);

			base.Add(count);
		}
	}
}
