/*
 * Lists available quests as stacked QuestTag rows, or a notice when a quest is already active, and
 * rebuilds on each enable and after a cancel. Rows are cloned from a hidden prefab into a new
 * container that replaces the previous one. The quest set is generated once per component and
 * reused. Cancelling asks a yes/no question first and applies a fixed penalty only on yes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestsListWindow : MonoBehaviour 
{
    public QuestTag prefab;
    public TextMesh oneMissionText;
    public TextMesh noJobsText;

    GameObject tags;
    Quests quests;

    void OnEnable()
    {
        Rebuild();
    }

    void ShowActiveQuest()
    {
        oneMissionText.gameObject.SetActive(true);
        oneMissionText.text = Trl.GetFormat("tQuestIsActive", "<color=white>"+ Quest.GetCurrentQuest().GetTitle() + "</color>") + "\n\n";
        oneMissionText.gameObject.SendMessage("TextChanged");
    }

    public void CancelQuest()
    {
        if (!Quest.IsQuestActive())
            return;

        StartCoroutine(Cancel());
    }

    /// <summary>
    /// Waits frame by frame until the dialogue closes, then reads Dialogue.result; a no answer
    /// leaves the quest in place.
    /// </summary>
    IEnumerator Cancel()
    {
        int penalty    = 5;
        string message = Trl.GetFormat("tD_CancelQuest", penalty.ToString());
        // The sender tag defaults to flight control; three nations replace it with their own tag.
        string sender = "#FLIGHT_CONTROL";

        switch (Quest.GetCurrentQuest().GetNation())
        {
            case eNation.security:  sender = "#DELTA"; break;
            case eNation.transport: sender = "#TRANS";  break;
            case eNation.syndicate: sender = "#SYNDICATE";  break;
        }

        Dialogue.ShowYesNo(sender + "\n" + message);
        while (Dialogue.IsVisible())
            yield return null;

        if (!Dialogue.result)
            yield break;

        Quest.CancelQuest(penalty);
        Rebuild();
    }

    void Rebuild()
    {
        // The prefab stays inactive as a template; only its clones are switched on in CreateTag.
        prefab.gameObject.SetActive(false);
        oneMissionText.gameObject.SetActive(false);
        noJobsText.gameObject.SetActive(false);

        // The old container is removed first so rows don't pile up; when a quest is active no new
        // container is made.
        if (tags != null)
            Destroy(tags);

        if (Quest.IsQuestActive())
        {
            ShowActiveQuest();
            return;
        }

        tags = new GameObject();
        tags.transform.parent = this.transform;
        tags.transform.localPosition = Vector3.zero;
        tags.name = "QUESTS_LIST";

        // Generated only on the first rebuild; later rebuilds reuse the same quests.
        if (quests == null) {
            quests = new Quests();
            quests.Generate_Quests();
        }

        // y falls by each row's scaled height, for example to -1.4 after two rows of 0.7 at scale
        // 1, so it stays zero only when no height was added.
        float y = 0;
        List<IQuest> list = quests.GetQuestsList();
        if (list != null && list.Count > 0)
        {
            foreach (IQuest quest in list)
                y -= CreateTag(quest, y);
        }

        // With no rows, shows the no-jobs text and removes jobs messages from the inbox.
        if (y == 0)
        {
            noJobsText.gameObject.SetActive(true);
            Inbox.RemoveMessagesOfType(InboxMessage.eType.jobs);
        }

        ControllerSelectionWindow selection_window = this.gameObject.GetComponentInParent<ControllerSelectionWindow>();
        if (selection_window != null)
            selection_window.OnChangedContents();
    }

    /// <summary>
    /// Places a clone y units above the prefab (y is zero or negative, so rows go downward) and
    /// returns its height scaled by MUI_data.scale.
    /// </summary>
    float CreateTag(IQuest q, float y)
    {
        GameObject t       = Instantiate(prefab.gameObject, prefab.transform.position + Vector3.up * y, prefab.transform.rotation);
        t.transform.parent = tags.transform;
        t.SetActive(true);

        QuestTag tag = t.GetComponent<QuestTag>();
        if (tag != null)
            tag.Setup(q);
        t.transform.localScale *= MUI_data.scale;

        return tag.GetHeight()*MUI_data.scale;
    }
}
