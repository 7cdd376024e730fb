/*
 * Loads the Universe prefab from Resources and calls LogicAction_Execute on each ILogicAction
 * under it, skipping components on inactive objects.
 */
using System;
using UnityEngine;


public class Universe : MonoBehaviour {
    public static Action onReady;

    public static void ExecuteLogic() {
        var ul = Resources.Load<Universe>("LOGIC/Universe");
        var comps = ul.gameObject.GetComponentsInChildren<LevelEditor.ILogicAction>();
        foreach (var c in comps) {
            c.LogicAction_Execute();
        }
    }
}
