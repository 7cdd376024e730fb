/*
 * Builds a fresh list of quest offers when any side is enabled. It reseeds Unity's random
 * generator, makes between 1 and Quest.GetQuantity() attempts, and keeps only non-null quests
 * whose runtime type isn't already listed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Quests
{
    public void Generate_Quests()
    {
        if (!Quest.IsEnabled())
	{
            return;
	}
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks + UnityEngine.Random.Range(0, 1000000));
        // The upper bound is exclusive, hence the +1: two enabled sides give 1 to 4 attempts.
        // Rejected attempts are not retried, so the list can end up shorter or empty.
        Generate_N_Quests(UnityEngine.Random.Range(1, Quest.GetQuantity() + 1));
    }

    private void Generate_N_Quests(int numOfQuests)
    {
        this.quests = new List<IQuest>();
        while (numOfQuests-- > 0)
        {
            IQuest quest = QuestFactory.GenerateNewQuest(Quest.GetRandomQuestNation());
            if (quest != null && !HasQuestOftype(quest))
	    {
                this.quests.Add(quest);
	    }
        }
    }

    private bool HasQuestOftype(IQuest q0)
    {
        using (List<IQuest>.Enumerator enumerator = this.quests.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.GetType() == q0.GetType())
		{
                    return true;
		}
            }
        }
        return false;
    }

    public List<IQuest> GetQuestsList()
    {
        return this.quests;
    }

    private List<IQuest> quests;
}
