/*
 * Holds the single active quest and three static flags that switch quest offers on for the
 * transport, security and syndicate sides, and saves them in one string. A scene instance of this
 * component checks the active quest about every 1.37 seconds. Once the quest reports finished, the
 * instance closes it, cancels it and saves the player. The same instance runs the coroutine that
 * offers to double a reward through a rewarded video, passing the credits and a packed reputation
 * and nation through the ad call to CallbackOnFinishedVideoAdReward.
 */
using System;
using System.Collections;
using UnityEngine;

public class Quest : MonoBehaviour
{
    public static bool trans;

    public static bool security;

    public static bool syndicate;

    private static IQuest currentQuest;

    private static Quest instance;

    private float time;

    public static IQuest GetCurrentQuest()
    {
        return currentQuest;
    }

    public static bool IsEnabled()
    {
        return trans || security || syndicate;
    }

    public static void Init()
    {
        currentQuest = null;
        trans = false;
        security = false;
        syndicate = false;
    }

    public static bool IsQuestActive()
    {
        return currentQuest != null;
    }

    public static void Add(IQuest q)
    {
        currentQuest = q;
        InboxHelper.AddQuest(q);
    }

    public static void Cancel()
    {
        // Requires an active quest. The quest's own Cancel runs first, then the quest log and
        // current-job inbox messages are cleared.
        currentQuest.Cancel();
        currentQuest = null;
        Mission.UpdateQuestLog();
        Inbox.RemoveMessagesOfType(InboxMessage.eType.currentJob);
    }

    public static void LoadFromString(string s)
    {
        // Fields joined by '@' are the trans, security and syndicate flags, then optionally the
        // quest's own string. Fewer than three fields logs an error and keeps the current state,
        // and exactly three means no quest.
        string[] parts = s.Split('@', StringSplitOptions.None);
        if (parts.Length < 3)
        {
            Debug.LogError("Quest - wymagany nowy save gry");
            return;
        }
        trans = (parts[0] == "1");
        security = (parts[1] == "1");
        syndicate = (parts[2] == "1");
        if (parts.Length < 4)
        {
            currentQuest = null;
            return;
        }
        // Only the fourth field reaches the factory, so a quest's save string must not contain
        // '@'.
        currentQuest = QuestFactory.LoadQuestFromString(parts[3]);
    }

    public static string GetSaveString()
    {
        string saveString = (trans ? "1@" : "0@") + (security ? "1@" : "0@") + (syndicate ? "1" : "0");
        if (currentQuest == null)
	{
            return saveString;
	}
        saveString = saveString + "@" + currentQuest.GetSaveString();
        return saveString;
    }

    public static int GetQuantity()
    {
        // Two offers per enabled side, so at most 6.
        return 2 * ((trans ? 1 : 0) + (security ? 1 : 0) + (syndicate ? 1 : 0));
    }

    public static eNation GetRandomQuestNation()
    {
        bool securityAvailable = security && !Nations.AreEnemy(eNation.player, eNation.security);
        bool syndicateAvailable = syndicate && !Nations.AreEnemy(eNation.player, eNation.syndicate);
        bool transAvailable = trans && !Nations.AreEnemy(eNation.player, eNation.transport);
        // The arithmetic relies on eNation holding syndicate, security and transport as
        // consecutive values in that order. With only transport and syndicate available,
        // Range(0,2)*2 picks either syndicate or syndicate+2.
        if (securityAvailable && transAvailable && syndicateAvailable)
	{
            return eNation.syndicate + UnityEngine.Random.Range(0, 3);
	}
        if (securityAvailable && syndicateAvailable)
	{
            return eNation.syndicate + UnityEngine.Random.Range(0, 2);
	}
        if (transAvailable && syndicateAvailable)
	{
            return eNation.syndicate + UnityEngine.Random.Range(0, 2) * 2;
	}
        if (securityAvailable && transAvailable)
	{
            return eNation.security + UnityEngine.Random.Range(0, 2);
	}
        if (securityAvailable)
	{
            return eNation.security;
	}
        if (syndicateAvailable)
	{
            return eNation.syndicate;
	}
        if (transAvailable)
	{
            return eNation.transport;
	}
        // eNation.num means no side is both enabled and at peace with the player; QuestFactory
        // turns it into no quest.
        return eNation.num;
    }

    public static void ShowDoubleRewardDialogue(int credits, int reputation, eNation nation)
    {
        if (instance != null)
        {
            instance.ShowDoubleRewardDialogue2(credits, reputation, nation);
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        // Cleared only by the instance that holds it, so a newer instance registered in Awake is
        // not unset.
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Update()
    {
        // Checks at most once per 1.37 seconds and not during a fade; the timer still advances
        // when the fade check skips.
        if (currentQuest == null || this.time > Time.time)
	{
            return;
	}
        this.time = Time.time + 1.37f;
        if (Fade.IsFadingIn() || Fade.IsFadingOut())
	{
            return;
	}
        if (currentQuest.IsFinished())
        {
            // Close runs before Cancel, so the quest pays out before its Cancel hook and the inbox
            // cleanup run.
            currentQuest.Close();
            Quest.Cancel();
            DevLog.Log("Game: CloseQuest->Save");
            Player.Save();
        }
    }

    private void ShowDoubleRewardDialogue2(int credits, int reputation, eNation nation)
    {
        base.StartCoroutine(AddIncentive(credits, reputation, nation));
    }

    private IEnumerator AddIncentive(int credits, int reputation, eNation nation)
    {
        // Waits a frame and then for any open dialogue to close, so the yes/no question appears
        // only once no other dialogue is visible.
        yield return null;
        while (Dialogue.IsVisible())
        {
            yield return null;
        }
        if (!AdsManager.CanShowRewardedVideo(eVideoRewardType.doubleReward))
	{
            yield break;
	}
        Dialogue.ShowYesNo("tD_DoubleReward", "", "", null);
        while (Dialogue.IsVisible())
        {
            yield return null;
        }
        if (!Dialogue.result)
	{
            yield break;
	}
        // Nation goes in the low 16 bits and reputation above them. For example, nation 2 with
        // reputation 5 packs to 327682, which the callback splits back into 5 and 2.
        AdsManager.ShowRewardedVideo(eVideoRewardType.doubleReward, credits, (int)nation | reputation << 16, new Action<bool, eVideoRewardType, int, int>(CallbackOnFinishedVideoAdReward));
        yield break;
    }

    private bool CanShowDoubleAward()
    {
        QuestFactory.QType currentQuestType = GetCurrentQuestType();
        return currentQuestType != QuestFactory.QType.stealCargo && currentQuestType != QuestFactory.QType.smuggle && currentQuestType != QuestFactory.QType.cargo;
    }

    private QuestFactory.QType GetCurrentQuestType()
    {
        if (currentQuest == null)
	{
            return QuestFactory.QType.num;
	}
        // Relies on a quest's save string starting with its numeric type before the first '|'.
        return (QuestFactory.QType)int.Parse(currentQuest.GetSaveString().Split('|', StringSplitOptions.None)[0]);
    }

    private void CallbackOnFinishedVideoAdReward(bool completed, eVideoRewardType type, int param1, int param2)
    {
        if (!completed)
	{
            return;
	}
        int gold = param1;
        int reputationGain = param2 >> 16;
        int nationId = param2 & 65535;
        GoldManager.Add(gold);
        Reputation.Add((eNation)nationId, reputationGain);
        DevLog.Log("Game: CallbackOnFinishedVideoAdReward->Save");
        Player.Save();
        Dialogue.Show(Trl.GetFormat("tD_DoubleRewardEnd", "<color=#FFD33B>" + gold.ToString() + Trl.credits_letter2+"</color>", "+" + reputationGain.ToString()), null);
    }

    public static void CancelQuest(int penalty)
    {
        IQuest currentQuest = GetCurrentQuest();
        // Reputation with the quest's side drops by penalty but never below 1, so 3 with a penalty
        // of 5 ends at 1.
        Reputation.Add(currentQuest.GetNation(), -penalty);
        if (Reputation.Get(currentQuest.GetNation()) < 1)
	{
            Reputation.Set(currentQuest.GetNation(), 1);
	}
        Quest.Cancel();
    }
}
