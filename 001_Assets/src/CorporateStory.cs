/*
 * Offers one corporate quest at a time from three corporations, held at indices 0 (syndicate), 1
 * (security) and 2 (transport), when the player is docked at a station or outpost. All state is
 * static: a three-bit enable mask, the chosen corporation index, the generated quest and an
 * accepted flag. Start picks a corporation from the mask, generates a quest for its nation and
 * posts it to the inbox. Call runs a yes/no dialogue on the last started instance, and accepting
 * adds and activates the quest. QuestEnd closes it with corporation text, and the save string
 * round-trips the state as six pipe-separated fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CorporateStory : MonoBehaviour
{
	/// <summary>
	/// Kept static so the static callbacks and the dialogue coroutine both reach the quest
	/// generated in Start.
	/// </summary>
	private static IQuest quest;
	private static CorporateStory instance;
	/// <summary>
	/// Bit 1 enables the syndicate, bit 2 security and bit 4 transport, matching corporation
	/// indices 0, 1 and 2 from Init.
	/// </summary>
	private static int enabledMask = 0;
	/// <summary>
	/// -1 means no offer or quest; otherwise it is an index into corporation that the dialogue
	/// methods and QuestEnd read.
	/// </summary>
	private static int activeCorporation = -1;
	/// <summary>
	/// Set only once the player accepts; QuestEnd adds corporation text only when both this and
	/// activeCorporation are set.
	/// </summary>
	private static bool isQuestActive = false;
	private static Corporation[] corporation = null;

	void Start()
	{
		// Set before the early returns, so Call can reach this instance even when no offer was
		// made.
		instance = this;
		if (enabledMask == 0)
			return;
		if (Quest.IsQuestActive())
			return;
		if (!DockedOnStation())
			return;
		if (corporation == null)
			Init();

		activeCorporation = GenerateActiveCorporationBasedOnEnableMask(enabledMask);
		if (activeCorporation < 0) // Corporate story is disabled, or we're in a different nation
			return;

		// Reseeds Unity's global generator, so every later Random call in this class varies from
		// visit to visit.
		UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks + UnityEngine.Random.Range(0, 1000000));
		Corporation activeCorp = corporation[activeCorporation];
		quest = QuestFactory.GenerateNewQuest(activeCorp.nation);
		// Without a quest the index is cleared, so HasActiveQuest reports false and nothing is
		// posted to the inbox.
		if (quest == null)
		{
			activeCorporation = -1;
			return;
		}

		InboxHelper.AddCorpoQuest(activeCorp.GetCharacterName());
	}

	public static void CancelActiveQuest()
	{
		if (activeCorporation >= 0)
		{
			activeCorporation = -1;
			isQuestActive = false;
		}
	}

	/// <summary>
	/// Drops the bits of nations hostile to the player; e.g. mask 7 with security hostile gives 1 +
	/// 4 = 5.
	/// </summary>
	private int FixEnableMask(int mask)
	{
		int fixedMask = 0;

		if ((mask & 1) > 0 && !Nations.AreEnemy(eNation.player, eNation.syndicate))
			fixedMask += 1;
		if ((mask & 2) > 0 && !Nations.AreEnemy(eNation.player, eNation.security))
			fixedMask += 2;
		if ((mask & 4) > 0 && !Nations.AreEnemy(eNation.player, eNation.transport))
			fixedMask += 4;

		return fixedMask;
	}
	/// <summary>
	/// A single remaining bit maps straight to its index. Several bits choose uniformly among them,
	/// since integer Random.Range excludes its maximum (mask 3 gives 0 or 1). A mask of 0 returns
	/// -1.
	/// </summary>
	private int GenerateActiveCorporationBasedOnEnableMask(int enabledMask)
	{
		int mask = FixEnableMask(enabledMask);

		if (mask == 1)
			return 0;
		else if (mask == 2)
			return 1;
		else if (mask == 4)
			return 2;
		else if (mask == 7)
			return UnityEngine.Random.Range(0, 3);
		else if (mask == 6)
			return UnityEngine.Random.Range(1, 3); // returns either 1 or 2
		else if (mask == 3)
			return UnityEngine.Random.Range(0, 2);
		else if (mask == 5)
			return UnityEngine.Random.Range(0, 2) * 2; // returns either 0 or 2
		else
			return -1;
	}

	public static void DisableAll()
	{
		enabledMask = 0;
	}
	public static void EnableAll()
	{
		enabledMask = 7;
	}

    public static void EnableSyndicate()
    {
		enabledMask |= 1;
	}
	public static void DisableSyndicate()
	{
		enabledMask &= 6; // Set 1st bits of enabledMask to 0
	}

	public static void EnableSecurity()
	{
		enabledMask |= 2;
    }
	public static void DisableSecurity()
	{
		enabledMask &= 5; // Set 2nd bits of enabledMask to 0
    }

	public static void EnableTransport()
	{
		enabledMask |= 4;
    }
	public static void DisableTransport()
	{
		enabledMask &= 3; // Set 3rd bits of enabledMask to 0
    }

	/// <summary>
	/// Needs Start to have run at least once so that instance is set.
	/// </summary>
	public static void Call()
	{
		instance.ShowStart();
	}

	public void ShowStart()
	{
		StartCoroutine(ShowStartDialogue());
	}

	bool DockedOnStation()
	{
		Fleet fleet = FleetManager.GetFleetByID(Player.GetDockFleetID());
		if (fleet == null)
			return false;

		eFleetType fleetType = fleet.GetFleetType();
		if (fleetType == eFleetType.station_A || fleetType == eFleetType.station_B || fleetType == eFleetType.station_G || fleetType == eFleetType.outpost)
			return true;

		return false;
	}

	/// <summary>
	/// Waits for any open dialogue to close, shows the offer, waits again and then reads
	/// Dialogue.result; yes activates the quest, no clears the offer.
	/// </summary>
	IEnumerator ShowStartDialogue()
	{
		while (Dialogue.IsVisible())
			yield return null;

		string confirmationDialogue = GetConfirmationDialogue();
		string discardDialogue = GetDiscardDialogue();
		Dialogue.ShowYesNo(GetStartDialogue(), "", "");
		
		while (Dialogue.IsVisible())
			yield return null;

		if (Dialogue.result)
        {
			Dialogue.Show(confirmationDialogue);
			Quest.Add(quest);
			quest.Activate();
			isQuestActive = true;
			InboxListWindow.Refresh();

        }
        else
        {
			Dialogue.Show(discardDialogue);
			isQuestActive = false;
			activeCorporation = -1;
        }
    }

	/// <summary>
	/// Keys follow "tD_C_" + corporation id + "_" + character letter + suffix, e.g. "tD_C_CRM_" +
	/// letter + "_Confirmation_R1".
	/// </summary>
	string GetConfirmationDialogue()
	{
		Corporation corp = corporation[activeCorporation];
		string p = corp.GetCharacterLetter();
		return Trl.Get("tD_C_" + corp.id + "_" + p + "_Confirmation_R1");
	}
	string GetDiscardDialogue()
	{
		Corporation corp = corporation[activeCorporation];
		string p = corp.GetCharacterLetter();
		return Trl.Get("tD_C_" + corp.id + "_" + p + "_Discard_R1");
	}
	/// <summary>
	/// Chooses a boss intro, a numbered boss opening or one of R1 to R3. It then appends the quest
	/// description and one of two question lines with the reward in yellow. Both boss branches
	/// advance lastBoss.
	/// </summary>
	string GetStartDialogue()
	{
		Corporation corp = corporation[activeCorporation];
		string p = corp.GetCharacterLetter();
		string dialogue = "";
        if (corp.ShowBossIntro_m1_4_9_14())
        {
			dialogue = Trl.Get("tD_C_" + corp.id + "_" + p + "_Intro");
			corp.lastBoss++;
		}
		else if (corp.ShowBossOpen_m1_0_1_5_6_10_11())
        {
			dialogue = Trl.Get("tD_C_" + corp.id + "_" + p + "_Open_Boss_" + corp.GetBossNum().ToString());
			corp.lastBoss++;
		}
		else
        {
			dialogue = Trl.Get("tD_C_" + corp.id + "_" + p + "_Open_R" + (UnityEngine.Random.Range(1, 4)).ToString());

		}
		dialogue += "\n\n";
		dialogue += quest.GetDescription();
		dialogue += "\n\n";
		dialogue += Trl.GetFormat("tD_C_" + corp.id + "_" + p + "_Question_R" + UnityEngine.Random.Range(1, 3), ("<color=#FFD33B>" + quest.GetReward() + "</color>"));
		return dialogue;
	}

	public static void QuestCancel(IQuest q)
	{
		CancelActiveQuest();
	}
	public static void QuestFailed(IQuest q, string s)
	{
		QuestEnd(q, s, true);
	}
	/// <summary>
	/// Corporation text is added only for an accepted corporate quest; the Fail_R key always ends
	/// in 1 because Range(1,2) returns only 1. Reward and reputation go to DialogueHolder only for
	/// a successful quest that allows a double reward, and each is zeroed when the other is zero.
	/// </summary>
	public static void QuestEnd(IQuest q, string s, bool failed = false)
	{
		string dialogue = s;

		if (activeCorporation >= 0 && isQuestActive)
        {
			isQuestActive = false;
			Corporation corp = corporation[activeCorporation];
			string p = corp.GetCharacterLetter();
			dialogue += "\n";
            if (failed)
            {
				dialogue += Trl.Get("tD_C_" + corp.id + "_" + p + "_Fail_R" + UnityEngine.Random.Range(1,2));
			}
            else if (corp.ShowBossClose_2_3_7_8_12_13())
            {
				dialogue += Trl.Get("tD_C_" + corp.id + "_" + p + "_Success_Boss_" + corp.GetBossNum().ToString());
				corp.lastBoss++;
			}
			else
            {
				dialogue += Trl.Get("tD_C_" + corp.id + "_" + p + "_Success_R" + UnityEngine.Random.Range(1,3));

			}
			activeCorporation = -1;
		}

		int reward = 0;
		int reputation = 0;
		eNation nation = eNation.player;
		if (q != null && !failed && q.CanDoubleReward())
        {
			reward = q.GetReward();
			reputation = q.GetReputation();
			nation = q.GetNation();
			if (reward == 0) reputation = 0;
			if (reputation == 0) reward = 0;
		}
		DialogueHolder.Add(dialogue, reward, reputation, nation);
	}

	/// <summary>
	/// Creation order fixes the indices that the enable bits and the save string rely on.
	/// </summary>
	private static void Init()
    {
		corporation = new Corporation[3];
		corporation[0] = new Corporation("CRM", eNation.syndicate);
		corporation[1] = new Corporation("SEC", eNation.security);
		corporation[2] = new Corporation("TRN", eNation.transport);
    }

	/// <summary>
	/// Format: three corporation strings, the active index, the accepted flag (1 or 0) and the
	/// enable mask; empty until corporation exists.
	/// </summary>
	public static string GetSaveString()
    {
		if (corporation == null)
			return "";

		return corporation[0].GetSaveString() + "|" + corporation[1].GetSaveString() + "|" + corporation[2].GetSaveString() + "|" + activeCorporation.ToString() + "|" + (isQuestActive ? "1" : "0") + "|" + enabledMask;
	}
    public static void Reset()
    {
        enabledMask = 0;
        Init();
    }
	/// <summary>
	/// An empty string only clears the mask and keeps the existing corporations; otherwise the six
	/// fields from GetSaveString are read in order.
	/// </summary>
	public static void LoadFromString(string s)
    {
		if (s == "")
        {
			enabledMask = 0;
			return;
		}
		string[] parts = s.Split('|');
		corporation = new Corporation[3];
		corporation[0] = new Corporation(parts[0]);
		corporation[1] = new Corporation(parts[1]);
		corporation[2] = new Corporation(parts[2]);
		activeCorporation = int.Parse(parts[3]);
		isQuestActive = (parts[4] == "1");
		enabledMask = int.Parse(parts[5]);
	}

	public static void SetLastBoss(int i)
    {
		if (corporation == null)
			Init();
		corporation[0].lastBoss = i;
		corporation[1].lastBoss = i;
		corporation[2].lastBoss = i;
	}

    public static bool HasActiveQuest()
    {
		return activeCorporation > -1;
    }

    /// <summary>
    /// Valid only while HasActiveQuest is true.
    /// </summary>
    public static string GetCharacterName()
    {
		return corporation[activeCorporation].GetCharacterName();
    }
}
