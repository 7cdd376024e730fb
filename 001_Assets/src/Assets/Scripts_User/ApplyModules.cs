/*
 * On start, it resets the assigned station module builder, registers slots under this transform
 * and generates modules, or does nothing if no builder is assigned.
 */
using UnityEngine;

public class ApplyModules : MonoBehaviour {

	public StationBuilder_Modules stationBuilderModules;


	void Start () {
		Apply();
	}

	void Apply() {
		StationBuilder_Modules sbm = stationBuilderModules;
		if(sbm == null) return;

		sbm.Reset();
		sbm.AddSlots(transform);
		sbm.GenerateModules();
	}
}
