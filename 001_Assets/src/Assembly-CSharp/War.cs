/*
 * Runs an optional war event between the player, a friendly nation and an enemy nation. Generate
 * picks friend, enemy and an end time for the current 480-unit time block. ShowRecruitDialogue
 * makes the war active once the player accepts. On scene start, Start ends an expired war or
 * offers a war quest, and ShowStartDialogue handles that offer. State lives in static fields and
 * is persisted through GetSaveString and LoadFromString; Recruit and Call run coroutines on the
 * instance set in Awake.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

public class War : MonoBehaviour {
    private static War instance;

    private static bool isEnabled = false;
    private static bool inProgress = false;
    private static bool isQuestActive = false;
    private static int endTime = 0;
    public static eNation enemy;
    public static eNation friend;
    private IQuest quest;

    private static readonly eNation[] nations = {
        eNation.theta,
        eNation.earth,
        eNation.mars,
        eNation.saturn,
        eNation.union,
        eNation.concordia,
    };

    public static bool IsEnabled() => isEnabled;
    public static bool InProgress() => inProgress;

    public static void Enable() {
        isEnabled = true;
    }

    public static void Disable() {
        isEnabled = false;
        if (!InProgress()) {
            return;
        }
        EndWar();
    }

    /// <summary>
    /// Draws a nation, and on rejection retries through recursion with i lowered by one; when i
    /// reaches 0 it returns eNation.player, which callers treat as failure. With canBeEnemy set,
    /// the last array entry, concordia, is never drawn because Range excludes its upper bound.
    /// Without it, nations hostile to the player are rejected.
    /// </summary>
    private static eNation GetRandomNationForWar(int i, bool canBeEnemy, eNation exclude, eNation exclude2) {
        
        if (i == 0) {
            return eNation.player;
        }
        
        eNation n = nations[UnityEngine.Random.Range(0, nations.Length - (canBeEnemy ? 1 : 0))];

        if (n == exclude || n == exclude2 || !Nations.Exist(n) ||
            (!canBeEnemy && Nations.AreEnemy(eNation.player, n))) {
            return GetRandomNationForWar(
                i - 1,
                canBeEnemy,
                exclude,
                exclude2);
        }

        return n;
    }

    public static int DaysRemaining() {
        // For example, endTime 1200 at time 1000 gives 200 / 24 = 8 days, and the result never
        // drops below 1.
        return Mathf.Max(1, (endTime - Player.GetTime()) / 24);
    }
    
    /// <summary>
    /// Seeds Unity's generator with the time block number, so calls within one block pick the same
    /// nations and end time; the previous random state is restored on every return path. Returns
    /// false when no friend or no enemy can be found. It does not start a war; it only clears
    /// inProgress.
    /// </summary>
    public static bool Generate() {
        int i = Player.GetTime() / 480;
        inProgress = false;

        var state = UnityEngine.Random.state;
        UnityEngine.Random.InitState(i);

        // Passing player for both exclusions rules out only the player itself.
        friend = GetRandomNationForWar(50, false, eNation.player, eNation.player);
        if (friend == eNation.player) {
            UnityEngine.Random.state = state;
            return false;
        }

        var dockFleet = FleetManager.GetFleetByID(Player.dockFleetID);
        // The nation of the fleet the player is docked with cannot become the enemy.
        var tabu = eNation.player;
        if (dockFleet != null) {
            tabu = dockFleet.GetNation();    
        }

        
        enemy = GetRandomNationForWar(50, true, friend, tabu);
        if (enemy == eNation.player) {
            UnityEngine.Random.state = state;
            return false;
        }

        // The war ends 30 to 59 days of 24 units after the block start; at time 1000 the block
        // starts at 960, so a draw of 40 gives 1920.
        endTime = i * 480 + 24 * UnityEngine.Random.Range(30, 60);

        UnityEngine.Random.state = state;
        return true;
    }

    private static void EndWar() {
        Dialogue.Show(
            Trl.GetFormat(
                "tD_WarEnded", 
                    Nations.GetName(friend),
                    Nations.GetName(enemy)),
            null);
        Relations.SetRelation(eNation.player, enemy, eRelation.neutral);
        inProgress = false;
    }

    /// <summary>
    /// Three forms: empty when disabled, "1" when enabled with no war running, and otherwise end
    /// time, friend number, enemy number and quest flag joined by '|'.
    /// </summary>
    public static string GetSaveString() {
        if (!isEnabled) {
            return "";
        }

        if (!inProgress) {
            return "1";
        }

        return "" + endTime + "|" + (int) friend + "|" + (int) enemy + "|" + (isQuestActive ? "1" : "0");
    }

    public static void Reset() {
        isEnabled = false;
        inProgress = false;
        isQuestActive = false;
    }
    public static void LoadFromString(string s) {
        if (s == "") {
            Reset();
            return;
        }

        if (s == "1") {
            Reset();
            isEnabled = true;
            return;
        }

        // Any string other than "" or "1" must carry all four '|' fields in the order
        // GetSaveString writes them.
        string[] split = s.Split('|');
        isEnabled = true;
        inProgress = true;
        endTime = int.Parse(split[0]);
        friend = (eNation) int.Parse(split[1]);
        enemy = (eNation) int.Parse(split[2]);
        isQuestActive = split[3] == "1";
    }

    private void Awake() {
        instance = this;
    }

    /// <summary>
    /// Does nothing while another quest is active. An expired war ends here. A running war gets a
    /// new war quest from a time-seeded generator, and the inbox entry is added only if a quest was
    /// made.
    /// </summary>
    private void Start() {
        if (Quest.IsQuestActive()) {
            return;
        }
        
        if (inProgress && endTime < Player.GetTime()) {
            EndWar();
            return;
        }

        if (!inProgress) {
            return;
        }

        UnityEngine.Random.InitState((int) DateTime.Now.Ticks + UnityEngine.Random.Range(0, 1000000));
        quest = QuestFactory.GenerateNewWarQuest();
        if (quest == null) {
            return;
        }
        InboxHelper.AddWarQuest();
    }

    public static void Recruit(InboxMessage m) {
        instance.ShowRecruit(m);
    }
    public void ShowRecruit(InboxMessage m) {
        StartCoroutine(ShowRecruitDialogue(m));
    }

    private IEnumerator ShowRecruitDialogue(InboxMessage m) {
        while (Dialogue.IsVisible()) {
            yield return null;
        }

        var days = DaysRemaining();
        // Pays 5 per remaining day, so 8 days pays 40.
        var reward = days * 5;
        
        Dialogue.ShowYesNo(
            Trl.GetFormat(
                "tD_StartWar", 
                "<color=white>" + Nations.GetName(friend) + "</color>", 
                "<color=#FFBBBB>" + Nations.GetName(enemy) + "</color>", 
                "<color=white>" + days + "</color>",
                "<color=#FFD33B>" + reward + Trl.credits_letter2 + "</color>"),
            "",
            ""
        );

        while (Dialogue.IsVisible()) {
            yield return null;
        }

        if (!Dialogue.result) {
            yield break;
        }

        // Acceptance removes the offer, marks the war as running, puts the player at war with the
        // enemy and pays the reward at once.
        Inbox.Remove(m);
        inProgress = true;
        InboxHelper.AddWarContract();
        Relations.SetRelation(eNation.player, enemy, eRelation.war);
        InboxListWindow.Refresh();
        GoldManager.Add(reward);
        Dialogue.Show(
            Trl.GetFormat(
                "tD_StartWarAccept",
                    "<color=white>" + Nations.GetName(friend) + "</color>", 
                    "<color=#FFBBBB>" + Nations.GetName(enemy) + "</color>"
                ),
            null);
    }
    
    
    public static void Call(InboxMessage m) {
        instance.ShowStart(m);
    }
    public void ShowStart(InboxMessage m) {
        StartCoroutine(ShowStartDialogue(m));
    }

    /// <summary>
    /// Uses the quest made in Start. If another quest became active in the meantime, the offer is
    /// withdrawn. Accepting cancels any corporate quest before this one is added and activated.
    /// </summary>
    private IEnumerator ShowStartDialogue(InboxMessage m) {
        while (Dialogue.IsVisible()) {
            yield return null;
        }

        if (Quest.IsQuestActive()) {
            Inbox.Remove(m);
            InboxListWindow.Refresh();
            Dialogue.Show("tQ_MissionNotAvailable", null);
            yield break;
        }
        
        Dialogue.ShowYesNo("#MILITARY_GUY\n" +
                           quest.GetDescription() + "\n" + Trl.Get("tReward") + ": <color=#FFD33B>" + quest.GetReward() +
                           Trl.credits_letter2 + "</color>\n" + Trl.Get("tWarMissionQuestion"),
            "",
            "",
            null
        );

        while (Dialogue.IsVisible()) {
            yield return null;
        }

        if (Dialogue.result) {
            Dialogue.Show("tQ_MissionAssigned", null);
            CorporateStory.CancelActiveQuest();
            Inbox.Remove(m);
            Quest.Add(quest);
            quest.Activate();
            isQuestActive = true;
            InboxListWindow.Refresh();
        }
        else {
            isQuestActive = false;
        }
    }
}
