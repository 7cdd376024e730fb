/*
 * Advances the logic manager by one step, with a log line, whenever this component is disabled.
 */
using UnityEngine;

public class ExecuteLogicOnDisable : MonoBehaviour
{
    void OnDisable()
    {
        Debug.Log("CallStepLogic");
        LogicManager.StepLogic();
    }
}
