/*
 * Sets the three Quest job flags from the inherited jobType flags, without making the
 * CorporateStory calls that the base A_SetupJobs makes.
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_EnableStationJobs : A_SetupJobs
{
    public override void LogicAction_Execute()
    {
        Quest.trans = jobType.HasFlag(JobType.TransCorp);
        Quest.security = jobType.HasFlag(JobType.DeltaSecurity);
        Quest.syndicate = jobType.HasFlag(JobType.Syndicate);
    }
}
