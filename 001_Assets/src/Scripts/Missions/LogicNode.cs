/*
 * Represents one mission logic node. When it is active and its conditions pass (all of them, or
 * any one when allConditionsTrue is false), it deactivates itself and runs its actions in order. A
 * run within half a second of the previous one is counted. After more than five such rapid runs
 * the node is switched off with an error instead of executing.
 */
using System.Collections.Generic;
using UnityEngine;


public class LogicNode : MonoBehaviour
{
    public int id;
    public List<LogicCondition> conditions = new List<LogicCondition>();
    public bool allConditionsTrue = true;
    public List<LogicAction> actions = new List<LogicAction>();
    public bool isActive;
    public bool disabled;

    public float lastExecutionTime;
    private int executionProtectorCount;
   
    public void UpdateName()
    {
        gameObject.name = "Quest " + id.ToString();
    }

    public void TestLogic()
    {
        for (int i = 0; i < actions.Count; i++)
        {
            string r = actions[i].ValidateData();
            if (r.Length > 0)
                Debug.LogError(r + " ["+ actions[i].GetType().ToString()+"]");
        }
    }

    /// <summary>
    /// An empty condition list lets an active node fire on its first step.
    /// </summary>
    public void StepLogic()
    {
  
        if (!isActive)
            return;

        if (conditions.Count > 0)
        {
            if (allConditionsTrue)
            {
                for (int i = 0; i < conditions.Count; i++)
                {
                    if (!conditions[i].Check())
                        return;
                }
            }
            else
            {
                bool ok = false;
                for (int i = 0; i < conditions.Count; i++)
                {
                    if (conditions[i].Check())
                    {
                        ok = true;
                        break;
                    }
                }
                if (!ok)
                    return;
            }
        }

        // The counter resets once 0.5 s of unscaled time has passed since the last run; runs
        // closer together keep raising it until it exceeds 5.
        const float DELAY_BETWEEN_EXECUTIONS = 0.5f, CNT = 5;
        if (Time.unscaledTime - lastExecutionTime< DELAY_BETWEEN_EXECUTIONS)
        {
            if (executionProtectorCount > CNT)
            {
                isActive = false;
                Debug.LogError("Infinite loop in logic execution on node " + id);
                MessageBox.Show("Infinite loop in logic execution on node " + id);
                return;
            }           
        }
        else
            executionProtectorCount = 0;

        // Deactivating before the actions run lets an action reactivate this node, which then
        // fires again on a later step.
        isActive = false;
        for (int i = 0; i < actions.Count; i++)
        {
            // Null action entries are skipped.
            actions[i]?.LogicAction_Execute();
        }

        lastExecutionTime = Time.unscaledTime;
        executionProtectorCount++;
    }
}
