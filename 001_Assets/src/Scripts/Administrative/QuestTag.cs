/*
 * One row in the quest list: Setup fills the title and reward text, GetHeight gives the fixed row
 * height used to stack rows, and GetQuest opens the info window for this row's quest unless a
 * quest is already active.
 */
using UnityEngine;

public class QuestTag : MonoBehaviour {

    public float lineHeight = 0.7f;
    public QuestInfoWindow questInfoWindow;

    public TextMesh textName;
    public TextMesh textReward;
    public Material[] iconMat;

    IQuest quest;
        
    public void Setup(IQuest quest)
    {
        this.quest = quest;

        textName.text    = quest.GetTitle();
        textName.gameObject.SendMessage("TextChanged");

        textReward.text  = quest.GetReward().ToString() + Trl.credits_letter;
    }

    public float GetHeight()
    {
        return lineHeight;
    }

    public void GetQuest()
    {
        if (Quest.IsQuestActive())
			return;
        
        questInfoWindow.SetQuest(quest);
    }
}
