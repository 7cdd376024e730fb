/*
 * Inspector for an action that sends one fleet toward a target. It runs two lists: the source list
 * holds fleet-creation actions, and the target list holds space units that include jumpgates. Each
 * list's filter hides the item already chosen in the other list, so the same id cannot be both
 * source and target. Choosing an item stores its id, rebuilds the opposite list so its filter
 * picks up the new choice, marks the node dirty and repaints. Repaint resolves both ids through
 * LogicEditorManager, and an id that does not resolve shows the "choose fleet" prompt with its
 * validation hidden.
 */
using UnityEngine;

namespace LevelEditor
{
	internal class LE_LI_SendFleet : LogicEditorInspector
	{
		[SerializeField] private TextMesh fleetFrom;
		[SerializeField] private TextMesh fleetTo;
		[SerializeField] private TextMesh title;

		[SerializeField] private LogicEditorValidationInfo validateFrom;
		[SerializeField] private LogicEditorValidationInfo validateTo;

		[SerializeField] private LE_LI_LogicList listFrom;
		[SerializeField] private LE_LI_FilteredLogicList listTo;

		private A_SendFleet fleet;

		protected override System.Type InspectingType => typeof(A_SendFleet);

		public override void Show(object obj)
		{
			base.Show();

			fleet = (A_SendFleet)obj;

			title.text = LogicEditorNodeHelper.GetNodeTitle(fleet);

			// Both lists are built before Repaint because Repaint highlights the current items
			// inside them.
			BuildFrom();
			BuildTo();

			Repaint();
		}

		private void Repaint()
		{
			// The source is looked up typed as A_CreateFleet for its fleetName, while the target
			// uses the untyped lookup and its Name.
			var from = LogicEditorManager.GetItem<A_CreateFleet>(fleet.fleetID);

			var to = LogicEditorManager.GetItem(fleet.targetFleetID);

			listFrom.Show();
			listTo.Show();

			if (from != null) {
				fleetFrom.text = from.fleetName;
				validateFrom.Set(from);
				listFrom.SetActiveItem(from);
			} else {
				fleetFrom.text = Trl.Get("tChooseFleet");
				validateFrom.gameObject.SetActive(false);
			}

			if (to != null) {
				fleetTo.text = to.Name;
				validateTo.Set(to);
				listTo.SetActiveItem(to);
			} else {
				fleetTo.text = Trl.Get("tChooseFleet");
				validateTo.gameObject.SetActive(false);
			}
		}

		private void BuildFrom()
		{
			listFrom.Show(
				typeof(A_CreateFleet),
				string.Empty,
				FilterFromItems,
				System.StringComparer.CurrentCultureIgnoreCase
			);

			// The target list is rebuilt here because FilterToItems depends on fleet.fleetID,
			// which has just changed.
			listFrom.onSelect = id =>
			{
				fleet.fleetID = id;
				BuildTo();
				SetDirty();
				Repaint();
			};
		}


		private void BuildTo()
		{
			listTo.Show(
				string.Empty,
				LE_LI_FilteredLogicList.SpaceWithJumpgates,
				null,
				FilterToItems,
				System.StringComparer.CurrentCultureIgnoreCase
			);

			// The source list is rebuilt for the same reason, since FilterFromItems reads
			// targetFleetID.
			listTo.onSelect = id =>
			{
				fleet.targetFleetID = id;
				BuildFrom();
				SetDirty();
				Repaint();
			};
		}

		private bool FilterFromItems(ILogicIdentifiable itemId)
		{
			// Hides the current target from the source list.
			return itemId.GetID() != fleet.targetFleetID;
		}

		private bool FilterToItems(ILogicIdentifiable itemId)
		{
			// Hides the current source from the target list.
			return itemId.GetID() != fleet.fleetID;
		}
	}
}
