/*
 * Turns each of the three corporate job lines on or off from a flag set, and saves the flags as
 * one integer.
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_SetupJobs : LogicAction, ILogicNodeSerializable
{
    /// <summary>
    /// Each value is a single bit, so any mix from 0 to 7 can be stored; for example 5 means
    /// DeltaSecurity and TransCorp.
    /// </summary>
    public enum JobType
    {
        DeltaSecurity = 1,
        Syndicate = 2,
        TransCorp = 4
    }

    [EnumFlags]
    public JobType jobType;
    public override string ValidateData()
    {
        return "";
    }

    public override void LogicAction_Execute()
    {
        // Every line is set either way, so a cleared flag actively disables its job line. With 5,
        // security and transport are enabled and syndicate is disabled.
        if (jobType.HasFlag(JobType.DeltaSecurity))
        {
            CorporateStory.EnableSecurity();
        }
        else
        {
            CorporateStory.DisableSecurity();
        }

        if (jobType.HasFlag(JobType.Syndicate))
        {
            CorporateStory.EnableSyndicate();
        }
        else
        {
            CorporateStory.DisableSyndicate();
        }

        if (jobType.HasFlag(JobType.TransCorp))
        {
            CorporateStory.EnableTransport();
        }
        else
        {
            CorporateStory.DisableTransport();
        }
    }

    public string Save()
    {
        return string.Format("{0}", (int)jobType);
    }

    public void Load(string save)
    {
        // Any integer casts to JobType; bits other than 1, 2 and 4 are ignored by Execute.
        jobType = (JobType)int.Parse(save);
    }

}
