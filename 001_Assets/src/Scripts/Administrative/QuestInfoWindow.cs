/*
 * Shows one quest's details in place of the quests menu and, on Accept, makes it the active quest.
 * SetQuest must run before Accept, which uses the stored quest.
 */
using UnityEngine;

public class QuestInfoWindow : MonoBehaviour 
{
    public GameObject questsMenu;
    public TextMesh title;
    public TextMesh client;
    public TextMesh descr;
    public TextMesh reward;

    IQuest quest;

    public void SetQuest(IQuest quest)
    {
        this.quest = quest;
        gameObject.SetActive(true);
        questsMenu.SetActive(false);

        title.text = quest.GetTitle();
        client.text = Trl.Get("tClient") + ": " + Nations.GetName(quest.GetNation());
        descr.text = quest.GetDescription();

        // Notifies components on the title and description objects after their text is set; the
        // reward text gets no such message.
        title.gameObject.SendMessage("TextChanged");
        descr.gameObject.SendMessage("TextChanged");

        // Reputation gain is shown in white and the credit reward in gold.
        reward.text = Trl.Get("tReputation") + ": <color=#FFFFFF>+" + quest.GetReputation().ToString() + "</color>\n" + 
            Trl.Get("tReward") + ": <color=#FFD33B>" + quest.GetReward().ToString() + Trl.credits_letter + "</color>";
    }

    void Accept()
    {
        // Any active corporate story quest is cancelled before the new quest is activated and
        // added to the log.
        CorporateStory.CancelActiveQuest();

        quest.Activate();
        Quest.Add(quest);
        gameObject.SetActive(false);
        Dialogue.Show("tQuestAcceptedAddedToLog");
    }
}
