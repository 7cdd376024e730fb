/*
 * Shows on the space map the fleets and jump gates defined in the level editor for the current
 * star system. Each fleet icon opens the fleet inspector when clicked. GetFleets gathers both
 * kinds of item, and OnEnable makes the current system the default before the base initializer
 * runs.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace LevelEditor {
	public class LevelEditorFleetOnMap : FleetInitializer {
		
		protected override void OnEnable() {
			SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);
			base.OnEnable();
			parent.transform.localPosition = new Vector3(0, 0, 5);
		}

		protected override Fleet[] GetFleets() {
			List<Fleet> ret = new List<Fleet>();
			FindFleets(ret);
			FindJumpgates(ret);
			return ret.ToArray();
		}

		void FindFleets(List<Fleet> ret) {
			List<ILogicIdentifiable> list = LogicEditorManager.GetItems(typeof(SpaceLogicUnit));
			for (int i = 0; i < list.Count; i++) {
				ILogicLocalizable ll = list[i] as ILogicLocalizable;
				if (ll != null) {
					// System IDs are compared as "S" plus the numeric ID against the map's star
					// system id; for example, 3 becomes "S3".
					if ("S" + ll.SystemID.ToString() == SpaceMap.GetCurrentStarSystem().id) {
						SpaceLogicUnit ta = (SpaceLogicUnit)list[i];
						Fleet fleet = ta.CreateFleet();
						if (fleet != null) {
							ret.Add(fleet);
							// Fleets created at another fleet are added but hidden.
							if (ta is LogicActionCreateFleetAtFleet)
								fleet.Hide();
						}
					}
				}
			}
		}

		void FindJumpgates(List<Fleet> ret) {
			List<A_CreateJumpgate> list = LogicEditorManager.GetItems<A_CreateJumpgate>();
			for (int i = 0; i < list.Count; i++) {
				// Only gates with a location inside the current system are built, as known fleets.
				if (!string.IsNullOrEmpty(list[i].createAtLocation)) {
					if ("S"+((ILogicLocalizable)list[i]).SystemID.ToString() == SpaceMap.GetCurrentStarSystem().id) {
						Fleet fleet = new Fleet(list[i].fleetID, list[i].createAtLocation, eFleetState.known, true);
						ret.Add(fleet);
					}
				}
			}
		}

		protected override void OnBuiltItem(Fleet fleet, FleetIcon icon) {
			base.OnBuiltItem(fleet, icon);
			LevelEditorClickable clickable = icon.gameObject.AddComponent<LevelEditorClickable>();
			// The logic item is looked up by the fleet's ID when the icon is clicked, not when it
			// is built.
			clickable.onClick = delegate(GameObject go) {
				ILogicIdentifiable item = LogicEditorManager.GetItem(fleet.GetID());
				LevelEditorInspector.Find<LE_LI_Fleet>().Show(item);
			};
		}

		public void PingFleet(string id) {
			FleetIcon[] icons = parent.GetComponentsInChildren<FleetIcon>(true);
			for (int i = 0; i < icons.Length; i++) {
				if (icons[i].fleet.GetID() == id) {
					icons[i].Ping();
					break;
				}
			}
		}

	}
}
