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
        currentQuest.Cancel();
        currentQuest = null;
        Mission.UpdateQuestLog();
        Inbox.RemoveMessagesOfType(InboxMessage.eType.currentJob);
    }

    public static void LoadFromString(string s)
    {
        string[] array = s.Split('@', StringSplitOptions.None);
        if (array.Length < 3)
        {
            Debug.LogError("Quest - wymagany nowy save gry");
            return;
        }
        trans = (array[0] == "1");
        security = (array[1] == "1");
        syndicate = (array[2] == "1");
        if (array.Length < 4)
        {
            currentQuest = null;
            return;
        }
        currentQuest = QuestFactory.LoadQuestFromString(array[3]);
    }

    public static string GetSaveString()
    {
        string text = (trans ? "1@" : "0@") + (security ? "1@" : "0@") + (syndicate ? "1" : "0");
        if (currentQuest == null)
	{
            return text;
	}
        text = text + "@" + currentQuest.GetSaveString();
        return text;
    }

    public static int GetQuantity()
    {
        return 2 * ((trans ? 1 : 0) + (security ? 1 : 0) + (syndicate ? 1 : 0));
    }

    public static eNation GetRandomQuestNation()
    {
        bool flag = security && !Nations.AreEnemy(eNation.player, eNation.security);
        bool flag2 = syndicate && !Nations.AreEnemy(eNation.player, eNation.syndicate);
        bool flag3 = trans && !Nations.AreEnemy(eNation.player, eNation.transport);
        if (flag && flag3 && flag2)
	{
            return (eNation)(8 + UnityEngine.Random.Range(0, 3));
	}
        if (flag && flag2)
	{
            return (eNation)(8 + UnityEngine.Random.Range(0, 2));
	}
        if (flag3 && flag2)
	{
            return (eNation)(8 + UnityEngine.Random.Range(0, 2) * 2);
	}
        if (flag && flag3)
	{
            return (eNation)(9 + UnityEngine.Random.Range(0, 2));
	}
        if (flag)
	{
            return eNation.security;
	}
        if (flag2)
	{
            return eNation.syndicate;
	}
        if (flag3)
	{
            return eNation.transport;
	}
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
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Update()
    {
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
        return (QuestFactory.QType)int.Parse(currentQuest.GetSaveString().Split('|', StringSplitOptions.None)[0]);
    }

    private void CallbackOnFinishedVideoAdReward(bool completed, eVideoRewardType type, int param1, int param2)
    {
        if (!completed)
	{
            return;
	}
        int num = param1;
        int num2 = param2 >> 16;
        int num3 = param2 & 65535;
        GoldManager.Add(num);
        Reputation.Add((eNation)num3, num2);
        DevLog.Log("Game: CallbackOnFinishedVideoAdReward->Save");
        Player.Save();
        Dialogue.Show(Trl.GetFormat("tD_DoubleRewardEnd", "<color=#FFD33B>" + num.ToString() + Trl.credits_letter2+"</color>", "+" + num2.ToString()), null);
    }

    public static void CancelQuest(int penalty)
    {
        IQuest currentQuest = GetCurrentQuest();
        Reputation.Add(currentQuest.GetNation(), -penalty);
        if (Reputation.Get(currentQuest.GetNation()) < 1)
	{
            Reputation.Set(currentQuest.GetNation(), 1);
	}
        Quest.Cancel();
    }
}
