/*
 * Provides the single persistent component that owns the campaign's logic nodes and steps them.
 * Awake keeps the first instance, collects the LogicNode children and survives scene loads.
 * StepLogic calls Init, activates the node that begins the next chapter, steps every node, and
 * fires Universe.onReady on its first run. Update calls StepLogic again whenever a timeDelay timer
 * in conditionDelays has run out. Node state is saved and loaded as an '@'-separated ID list, and
 * static helpers validate IDs, names and the editor node graph.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using LevelEditor;

[RequireComponent(typeof(CampaignContainer))]
public class LogicManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives the instance until Reset or Init clears it; Awake fills it from child
    /// components.
    /// </summary>
    static List<LogicNode> nodes;
    static LogicManager instance;
    static string campaignId;
    /// <summary>
    /// Expiry times in Time.time seconds, keyed by condition object. LogicCondition does not
    /// override Equals, so keys match by reference.
    /// </summary>
    Dictionary<LogicCondition, float> conditionDelays = new Dictionary<LogicCondition, float>();
    /// <summary>
    /// Set by the first StepLogic so that Universe.onReady fires once per instance.
    /// </summary>
    bool firstStep;

    /// <summary>
    /// Gate for PrepareNextChapter. A search that finds no next chapter leaves it false, which
    /// stops further searches until Reset sets it back to true.
    /// </summary>
    static bool nextChapterFound = true;

    /// <summary>
    /// Separators of the save formats (';' between fields, '|' inside condition data, '@' between
    /// list entries), so IDs and names may not contain them.
    /// </summary>
    static readonly char[] restrictedChars = new char[] { ';', '|', '@' };

    /// <summary>
    /// A second LogicManager removes only its own component and leaves its GameObject; the first
    /// one keeps the nodes.
    /// </summary>
    private void Awake()
    {
        if (instance != null)
        {
            Destroy(this);
            return;
        }
        instance = this;

        LoadNodes();

        DontDestroyOnLoad(gameObject);
    }


    void Start()
    {

    }

    /// <summary>
    /// While any delay has expired, all logic steps every frame. An expired entry leaves the
    /// dictionary only when its condition is checked again through ConditionTimeDelay.
    /// </summary>
    private void Update()
    {
        bool callLogic = false;
        foreach (var pair in conditionDelays)
        {
            if (Time.time > pair.Value)
            {
                callLogic = true;
            }
        }

        if (callLogic)
        {
            StepLogic();
        }
    }

    /// <summary>
    /// Clears nodes even without an instance; with one, it also re-arms the chapter search and
    /// destroys the persistent object.
    /// </summary>
    static public void Reset()
    {

        nodes = null;
        if (instance == null)
            return;

        nextChapterFound = true;
        Destroy(instance.gameObject);
        instance = null;
    }

    void LoadNodes()
    {
        nodes = new List<LogicNode>();
        gameObject.GetComponentsInChildren<LogicNode>(nodes);
    }

    /// <summary>
    /// Does nothing while the current chapter is ahead of the finished one. Otherwise it activates
    /// the first node with an A_BeginChapter whose LogicHelper.PIDToInt equals FinishedChapter + 1.
    /// Example: FinishedChapter 2 and CurrentChapter 2 activate the node that begins chapter 3.
    /// </summary>
    static void PrepareNextChapter()
    {
        if (!nextChapterFound)
            return;

        if (Player.CurrentChapter > Player.FinishedChapter)
        {
            return;
        }

        nextChapterFound = false;

        foreach (var node in nodes)
        {
            for (int i = node.actions.Count - 1; i >= 0; i--)
            {
                if (node.actions[i] is A_BeginChapter ch)
                {
                    if (LogicHelper.PIDToInt(ch) == Player.FinishedChapter + 1)
                    {
                        nextChapterFound = true;
                        node.isActive = true;
                        break;
                    }
                }
            }
            if (nextChapterFound)
                break;
        }
    }

    /// <summary>
    /// The first call for a condition records Time.time + delay and returns false. Later calls
    /// return true once that time has passed and then drop the entry, so the next call starts a
    /// fresh delay. Example: delay 5 at time 10 turns true on the first check after 15.
    /// </summary>
    static public bool ConditionTimeDelay(LogicCondition cond, int delay)
    {
        if (instance == null)
            return false;

        if (!instance.conditionDelays.ContainsKey(cond))
        {
            instance.conditionDelays.Add(cond, Time.time + delay);
            return false;
        }

        if (Time.time > instance.conditionDelays[cond])
        {
            instance.conditionDelays.Remove(cond);
            return true;
        }

        return false;
    }

    static public void StepLogic()
    {
        Init();

        PrepareNextChapter();

        foreach (var node in nodes)
        {
            node.StepLogic();
        }

        if (!instance.firstStep)
        {
            instance.firstStep = true;
            Universe.onReady?.Invoke();
        }
    }
    static public void BuildWorld()
    {
        Init();
        Universe.ExecuteLogic();

    }

    /// <summary>
    /// Returns at once while the instance belongs to the current campaign. On a campaign change it
    /// destroys the old instance and drops its nodes. It then loads the logic translations and
    /// records the campaign ID.
    /// </summary>
    static void Init()
    {
        if (instance != null && campaignId == Campaign.CurrentId)
            return;

        if (instance != null)
        {
            Destroy(instance.gameObject);
            instance = null;
            nodes = null;
        }

        CampaignLocalization.LoadLogicTranslations(Campaign.Factory.Create(Campaign.CurrentId));

        campaignId = Campaign.CurrentId;
    }

    static public List<LogicNode> GetNodes()
    {
        return nodes;
    }
    static public LogicNode GetNode(int id)
    {
        foreach (var node in nodes)
        {
            if (node.id == id)
                return node;
        }

        return null;
    }

    /// <summary>
    /// Writes the ID of each active or disabled node followed by '@', with disabled ones prefixed
    /// by 'x'. Example: active 4 and disabled 7 give '4@x7@'.
    /// </summary>
    static public string GetSaveString()
    {
        Init();
        string save = "";
        foreach (var node in nodes)
        {
            if (node == null)
                continue;
            if (node.disabled)
                save += "x";
            if (node.isActive || node.disabled)
                save += node.id.ToString() + "@";

        }
        return save;
    }

    /// <summary>
    /// Deactivates all nodes, then activates each listed ID; 'x' entries are marked disabled and
    /// stay inactive. The last element is skipped because the string ends with '@'. Unknown IDs are
    /// ignored, and the disabled flags of unlisted nodes are left as they are.
    /// </summary>
    static public void LoadFromString(string str, bool testing = false)
    {
        if (!testing)
            Init();

        string[] arr = str.Split('@');

        foreach (var node in nodes)
        {
            node.isActive = false;
        }
        for (int i = 0; i < arr.Length - 1; i++)
        {
            string nodeString;
            if (arr[i][0] == 'x')
                nodeString = arr[i].Substring(1);
            else
                nodeString = arr[i];

            var node = GetNode(int.Parse(nodeString));
            if (node == null)
            {
                continue;
            }
            node.isActive = true;
            if (arr[i][0] == 'x')
            {
                node.disabled = true;
                node.isActive = false;
            }
        }
    }

    static public string GetActiveNodes()
    {
        if (nodes == null)
            return string.Empty;

        string str = string.Empty;
        foreach (var node in nodes)
        {
            if (node == null)
                continue;

            if (node.isActive)
                str += node.id.ToString() + " ";
        }

        return str;
    }

    /// <summary>
    /// Lets logic code without its own MonoBehaviour start coroutines on the persistent instance;
    /// an instance must exist.
    /// </summary>
    static public Coroutine RunCoroutine(IEnumerator enumerator)
    {
        return instance.StartCoroutine(enumerator);
    }
    /// <summary>
    /// An empty result means valid; otherwise the translated error names the first restricted
    /// character found.
    /// </summary>
    static public string CheckData_ID(string id)
    {
        if (id == null)
            return "";

        int index = id.IndexOfAny(restrictedChars);
        if (index < 0)
            return "";

        return Trl.GetFormat("tEditorError_WrongCharacterInID", id.Substring(index, 1));
    }

    static public string CheckData_Name(string name)
    {
        if (name == null)
            return "";

        int index = name.IndexOfAny(restrictedChars);
        if (index < 0)
            return "";

        return Trl.GetFormat("tEditorError_WrongCharacterInName", name.Substring(index, 1));
    }

    /// <summary>
    /// Returns the node's own validation text, or "" when the node has no logic object.
    /// </summary>
    static public string ValidateData(LogicEditorNode n)
    {
        if (n.LogicRef == null)
            return "";

        string ret = "";


        string r = n.LogicRef.ValidateData();
        if (r.Length > 0)
        {
            if (ret.Length > 0)
                ret += "\n";
            ret += r;
        }

        return ret;
    }

    /// <summary>
    /// Counts every invalid editor node but quotes at most three, each as the node name followed by
    /// its errors on ' - ' lines. A missing A_FinishCampaign adds a message when the project uses a
    /// leaderboard and its ID is not "2". Only invalid nodes make the result false.
    /// </summary>
    static public bool ValidateLogic(out string msg)
    {
        msg = "";
        int nodesFound = 0;
        int msgsShown = 0;
        List<LogicEditorNode> nodes = LogicEditorManager.GetNodes();


        if (nodes == null)
            return true;

        bool finishCampaignFound = false;

        foreach (var node in nodes)
        {
            string r = LogicManager.ValidateData(node);
            if (r.Length > 0)
            {
                nodesFound++;
                if (msgsShown < 3)
                {
                    if (msg.Length > 0)
                        msg += "\n";
                    msg += node.Name + ":\n - " + r.Replace("\n", "\n - ");
                    msgsShown++;
                }
            }

            if (node.LogicRef is A_FinishCampaign)
                finishCampaignFound = true;
        }

        if (!finishCampaignFound && Project.Current != null && Project.Current.campaignData.useLeaderboard && Project.Current.ID != "2")
        {
            if (msg.Length > 0)
                msg += "\n";
            msg += Trl.Get("tEditorError_NotFoundFinishCampaign");
            msgsShown++;
        }

        if (nodesFound > 0)
        {
            msg = Trl.GetFormat("tEditorInvalidNodesMessage", nodesFound.ToString(), msgsShown.ToString()) + "\n" + msg;
            return false;
        }

        return true;
    }
}
